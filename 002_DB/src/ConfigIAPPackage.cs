/*
 * Builds the IAP package table from a parsed Hashtable and finds a package by string id; a null id
 * or an unbuilt table gives null.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigIAPPackage
{
	private Dictionary<string, IAPPackageInfo> datas;
	private Dictionary<int, IAPPackageInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<IAPPackageInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public IAPPackageInfo Get(string id)
	{
		IAPPackageInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}
}
