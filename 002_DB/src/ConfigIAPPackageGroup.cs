/*
 * Builds the IAP package group table from a parsed Hashtable and returns a group by string id, or
 * null for a null id or before BuildDB.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigIAPPackageGroup
{
	private Dictionary<string, IAPPackageGroupInfo> datas;
	private Dictionary<int, IAPPackageGroupInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<IAPPackageGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public IAPPackageGroupInfo Get(string id)
	{
		IAPPackageGroupInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
