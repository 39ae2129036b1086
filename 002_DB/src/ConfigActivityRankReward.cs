using System.Collections;
using System.Collections.Generic;

public class ConfigActivityRankReward
{
	private Dictionary<string, ActivityRankRewardInfo> datas;
	private Dictionary<int, ActivityRankRewardInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ActivityRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// The reward of the range holding this rank in this round; null when none does.
	/// </summary>
	public ActivityRankRewardInfo GetRewardInfo(int activitySubId, int rank)
	{
		foreach (ActivityRankRewardInfo info in dicByUniqueId.Values)
		{
			if (info.ActivitySubID == activitySubId && info.RankMin <= rank && rank <= info.RankMax)
			{
				return info;
			}
		}
		return null;
	}
}
