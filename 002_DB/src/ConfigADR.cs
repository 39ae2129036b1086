using System.Collections;
using System.Collections.Generic;

public class ConfigADR
{
	private Dictionary<string, ADRInfo> datas;
	private Dictionary<int, ADRInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ADRInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// A place's rewards as text, "item name xcount" joined by commas; empty for a place without
	/// a row.
	/// </summary>
	public string GetRewardsContent(int rank)
	{
		foreach (ADRInfo info in dicByUniqueId.Values)
		{
			if (info.Rank != rank)
			{
				continue;
			}
			List<string> parts = new List<string>();
			foreach (Reward.RewardsValuePair pair in info.Rewards.GetRewards())
			{
				ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(pair.internalID);
				parts.Add((item == null ? pair.internalID.ToString() : item.LocName) + " x" + pair.value);
			}
			return string.Join(", ", parts.ToArray());
		}
		return string.Empty;
	}
}
