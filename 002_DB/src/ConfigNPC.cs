/*
 * Holds the NPC rows parsed from a config table and finds them by internal id or by the user id an
 * NPC owns. BuildDB must run before any lookup.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigNPC
{
	private Dictionary<string, NPC_Info> datas;
	private Dictionary<int, NPC_Info> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<NPC_Info, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public NPC_Info GetData(int internalId)
	{
		NPC_Info data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	/// <summary>
	/// The NPC that owns this user id; null for a player.
	/// </summary>
	public NPC_Info GetDataByUid(long uid)
	{
		// Scans every row and returns the first one in dictionary order whose uid matches, so the
		// cost grows with the table size.
		foreach (NPC_Info info in dicByUniqueId.Values)
		{
			if (info.uid == uid)
			{
				return info;
			}
		}
		return null;
	}
}
