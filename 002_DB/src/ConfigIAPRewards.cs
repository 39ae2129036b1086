/*
 * Builds the IAP reward table from a parsed Hashtable and returns a reward by internal id, or null
 * before BuildDB or for an unknown id.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigIAPRewards
{
	private Dictionary<string, IAPRewardInfo> datas;
	private Dictionary<int, IAPRewardInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<IAPRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public IAPRewardInfo Get(int internalId)
	{
		IAPRewardInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
