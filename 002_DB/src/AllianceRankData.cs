/*
 * Holds one alliance's leaderboard row: alliance id, language and member count, on top of
 * RankData.
 */
using UnityEngine;

public class AllianceRankData : RankData
{
	public AllianceRankData ()
	{
	}

	public int AllianceId {
		get;
		set;
	}

	public string Lang {
		get;
		set;
	}

	/// <summary>
	/// 联盟中的人数.
	/// </summary>
	public int Member{
		get;
		set;
	}
}
