/*
 * Builds the alliance shop table plus a copy of its rows sorted by priority, then internal id,
 * which the count and index reads use.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigAllianceShop
{
	private Dictionary<string, AllianceShopInfo> datas;
	private Dictionary<int, AllianceShopInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<AllianceShopInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		// Rebuilt on each BuildDB. Before any build, the field's initializer leaves the list
		// empty, so the count is 0.
		sorted = new List<AllianceShopInfo>(dicByUniqueId.Values);
		sorted.Sort((x, y) => x.Priority != y.Priority ? x.Priority.CompareTo(y.Priority) : x.internalId.CompareTo(y.internalId));
	}

	private List<AllianceShopInfo> sorted = new List<AllianceShopInfo>();

	public AllianceShopInfo GetByInternalId(int internalId)
	{
		AllianceShopInfo data = null;
		dicByUniqueId.TryGetValue(internalId, out data);
		return data;
	}

	public int GetAllianceShopInfoCount()
	{
		return sorted.Count;
	}

	/// <summary>
	/// Rows in store order (priority, then internal id).
	/// </summary>
	public AllianceShopInfo GetAllianceShopInfoByIndex(int index)
	{
		// The index must lie in 0 to count − 1, or List throws.
		return sorted[index];
	}
}
