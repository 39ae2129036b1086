/*
 * Builds the boost table, then indexes each boost by the internal id of its item, so
 * GetBoostByItemInternalId is a single dictionary read.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigBoosts
{
	private Dictionary<string, BoostStaticInfo> datas;
	private Dictionary<int, BoostStaticInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<BoostStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		item2Boosts = new Dictionary<int, BoostStaticInfo>();
		foreach (BoostStaticInfo info in dicByUniqueId.Values)
		{
			// The indexer overwrites, so if two boosts name the same item, the one enumerated last
			// is kept.
			item2Boosts[info.Item_InternalId] = info;
		}
	}

	private Dictionary<int, BoostStaticInfo> item2Boosts = new Dictionary<int, BoostStaticInfo>();

	/// <summary>
	/// Boosts by the internal id of the item that starts them.
	/// </summary>
	public Dictionary<int, BoostStaticInfo> Item2Boosts
	{
		get
		{
			// Returns the live dictionary, not a copy; changes made through it alter later
			// lookups.
			return item2Boosts;
		}
	}

	public BoostStaticInfo GetBoostByItemInternalId(int itemInternalId)
	{
		BoostStaticInfo info = null;
		item2Boosts.TryGetValue(itemInternalId, out info);
		return info;
	}
}
