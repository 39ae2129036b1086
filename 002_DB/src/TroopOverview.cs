using UnityEngine;

/// <summary>
/// One side's troop totals in a battle report: killed, dead, wounded and survived.
/// </summary>
public class TroopOverview : MonoBehaviour
{
	public UILabel kill;
	public UILabel dead;
	public UILabel wounded;
	public UILabel survived;

	public void SeedData(Data d)
	{
		kill.text = d.kill.ToString();
		dead.text = d.dead.ToString();
		wounded.text = d.wounded.ToString();
		survived.text = d.survived.ToString();
	}

	public class Data
	{
		public long kill;
		public long dead;
		public long wounded;
		public long survived;
	}
}
