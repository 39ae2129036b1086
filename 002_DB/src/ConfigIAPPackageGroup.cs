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

	public IAPPackageGroupInfo Get(int internalId)
	{
		IAPPackageGroupInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue((int)internalId, out data);
		}
		return data;
	}
}
