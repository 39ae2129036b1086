/// <summary>
/// The march dialog that takes the dragon along. It opens with MarchAllocDlg.Parameter and works
/// as MarchAllocDlg does; its march kinds keep MarchAllocDlg's values, so one casts to the other.
/// </summary>
public class MarchAllocDlg_Dragon : MarchAllocDlg
{
	public new enum MarchType
	{
		startRally = 0,
		joinRally = 1,
		startGveRally = 2,
		joinGveRally = 3,
		reinforce = 4,
		fortressReinforce = 5,
		cityAttack = 6,
		encampAttack = 7,
		gatherAttack = 8,
		fortressAttack = 9,
		gather = 10,
		encamp = 11,
		monsterAttack = 12,
		miniWonderAttack = 13,
	}
}
