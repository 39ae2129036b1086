/*
 * Builds the event round table from a parsed config Hashtable and reads it by internal id; GetData
 * yields null before BuildDB has run or when the id is absent.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigActivityMainSub
{
	private Dictionary<string, ActivityMainSubInfo> datas;
	private Dictionary<int, ActivityMainSubInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ActivityMainSubInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public ActivityMainSubInfo GetData(int internalId)
	{
		ActivityMainSubInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
