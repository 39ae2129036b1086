/*
 * Builds the gift type table from a parsed config Hashtable and reads rows by internal id, giving
 * null before BuildDB or for an id it lacks.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigGift_Type
{
	private Dictionary<string, Gift_TypeInfo> datas;
	private Dictionary<int, Gift_TypeInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Gift_TypeInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Gift_TypeInfo GetData(int internalId)
	{
		Gift_TypeInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
