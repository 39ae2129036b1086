/*
 * Builds the event table from a parsed config Hashtable and answers lookups by internal id;
 * GetData gives null before BuildDB or for an unknown id.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigActivityMain
{
	private Dictionary<string, ActivityMainInfo> datas;
	private Dictionary<int, ActivityMainInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ActivityMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public ActivityMainInfo GetData(int internalId)
	{
		ActivityMainInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
