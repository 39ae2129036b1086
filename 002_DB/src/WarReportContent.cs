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

	/// <summary>
	/// Adds one entry per troop detail, keyed by name; two details with the same name make
	/// Dictionary.Add throw.
	/// </summary>
	public void SummarizeAllTroopDetail(List<TroopDetail> tds, ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> alltroopdetail)
	{
		if (null == tds)
			return;

		foreach (TroopDetail td in tds)
		{
			Dictionary<string, List<SoldierInfo.Data>> troopdetail = new Dictionary<string, List<SoldierInfo.Data>>();
			td.SummarizeTroopDetail(ref troopdetail);
			alltroopdetail.Add(td.name, troopdetail);
		}
	}

	public long CalculateAllTroop(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroop();
		}
		return number;
	}

	public long CalculateAllTroopSurvive(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroopSurvived();
		}
		return number;
	}

	public long CalculateAllTroopWound(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroopWounded();
		}
		return number;
	}

	/// <summary>
	/// Counts lost plus wounded.
	/// </summary>
	public long CalculateAllTroopNotGood(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroopLost();
			number += td.CalculateTroopWounded();
		}
		return number;
	}

	public long CalculateAllTroopLost(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroopLost();
		}
		return number;
	}

	public long CalculateAllTroopKill(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculateTroopKill();
		}
		return number;
	}

	public long CalculateAllPowerLost(List<TroopDetail> tds)
	{
		long number = 0;
		foreach (TroopDetail td in tds)
		{
			number += td.CalculatePowerLost();
		}
		return number;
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
