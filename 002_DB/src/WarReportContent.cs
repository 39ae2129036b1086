using System.Collections.Generic;

/// <summary>
/// The body of a battle report (player against player, or against a monster): both sides' leaders,
/// each side's troops per member, the winner, and what the player's dragon earned.
/// </summary>
public class WarReportContent
{
	/// <summary>
	/// True when the player who reads the report attacked.
	/// </summary>
	public bool is_attacker;
	public string winner_uid;

	public TroopLeader attacker;
	public TroopLeader defender;
	public List<TroopDetail> attacker_troop_detail;
	public List<TroopDetail> defender_troop_detail;

	public DragonAttribute dragon_attr;

	public bool IsAttacker()
	{
		return is_attacker;
	}

	/// <summary>
	/// True when the winner is the reader's side: the attacker's uid when the reader attacked, the
	/// defender's otherwise.
	/// </summary>
	public bool IsWinner()
	{
		TroopLeader mine = is_attacker ? attacker : defender;
		return winner_uid == mine.uid;
	}

	// The troop sums are the same as a fallen knight report's: they are counted there.
	static readonly FallenKnightReportContent troops = new FallenKnightReportContent();

	public void SummarizeAllTroopDetail(List<TroopDetail> tds, ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> alltroopdetail)
	{
		troops.SummarizeAllTroopDetail(tds, ref alltroopdetail);
	}

	public long CalculateAllTroop(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroop(tds);
	}

	public long CalculateAllTroopSurvive(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroopSurvive(tds);
	}

	public long CalculateAllTroopWound(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroopWound(tds);
	}

	public long CalculateAllTroopNotGood(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroopNotGood(tds);
	}

	public long CalculateAllTroopLost(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroopLost(tds);
	}

	public long CalculateAllTroopKill(List<TroopDetail> tds)
	{
		return troops.CalculateAllTroopKill(tds);
	}

	public long CalculateAllPowerLost(List<TroopDetail> tds)
	{
		return troops.CalculateAllPowerLost(tds);
	}

	/// <summary>
	/// What the reader's dragon and lord gained: the dragon's light and dark power, lord and dragon
	/// experience, as the report's text.
	/// </summary>
	public class DragonAttribute
	{
		public string light;
		public string dark;
		public string lord_exp;
		public string dragon_exp;
	}
}
