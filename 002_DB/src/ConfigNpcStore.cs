/*
 * Parses the NPC store config table through BuildDB and finds rows by internal integer id,
 * returning null before parsing or when the id has no row.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigNpcStore
{
	private Dictionary<string, NpcStoreInfo> datas;
	private Dictionary<int, NpcStoreInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<NpcStoreInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public NpcStoreInfo GetData(int internalId)
	{
		NpcStoreInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}
}
