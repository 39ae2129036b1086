using System.Collections.Generic;

/// <summary>
/// One member's troops on one side of a battle report: who sent them and, per unit id
/// ("infantry_t1"), how many went in and how they came out.
/// </summary>
public class TroopDetail
{
	public string uid;
	public string name;
	public string acronym;
	public string portrait;
	public Dictionary<string, UnitCount> troops;

	/// <summary>
	/// Puts one row per unit known to the unit table into the list of its tier (key "1", "2"…), in
	/// the order the report lists them.
	/// </summary>
	public void SummarizeTroopDetail(ref Dictionary<string, List<SoldierInfo.Data>> res)
	{
		if (troops == null)
			return;
		foreach (var v in troops)
		{
			Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(v.Key);
			if (info == null)
				continue;
			string tier = info.Troop_Tier.ToString();
			List<SoldierInfo.Data> list;
			if (!res.TryGetValue(tier, out list))
			{
				list = new List<SoldierInfo.Data>();
				res.Add(tier, list);
			}
			SoldierInfo.Data data = new SoldierInfo.Data();
			data.name = Utils.XLAT(info.Troop_Name_LOC_ID);
			data.icon = info.Troop_ICON;
			data.kill = v.Value.kill;
			data.dead = v.Value.dead;
			data.wounded = v.Value.wounded;
			data.survived = v.Value.survived;
			list.Add(data);
		}
	}

	long Sum(System.Func<UnitCount, long> count)
	{
		long number = 0;
		if (troops != null)
		{
			foreach (UnitCount c in troops.Values)
				number += count(c);
		}
		return number;
	}

	public long CalculateTroop()
	{
		return Sum(c => c.start);
	}

	public long CalculateTroopSurvived()
	{
		return Sum(c => c.survived);
	}

	public long CalculateTroopWounded()
	{
		return Sum(c => c.wounded);
	}

	public long CalculateTroopLost()
	{
		return Sum(c => c.dead);
	}

	public long CalculateTroopKill()
	{
		return Sum(c => c.kill);
	}

	/// <summary>
	/// The power of the troops that left the army, dead or wounded, at each unit's power from the
	/// unit table; units not in the table count nothing. For example, 10 dead and 5 wounded of a
	/// unit of power 3 lose 45.
	/// </summary>
	public long CalculatePowerLost()
	{
		long number = 0;
		if (troops == null)
			return number;
		foreach (var v in troops)
		{
			Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(v.Key);
			if (info != null)
				number += (v.Value.dead + v.Value.wounded) * info.Power;
		}
		return number;
	}

	/// <summary>
	/// One unit's numbers in the battle: sent in (start), enemy troops it killed, and its dead,
	/// wounded and survivors.
	/// </summary>
	public class UnitCount
	{
		public long start;
		public long kill;
		public long dead;
		public long wounded;
		public long survived;
	}
}
