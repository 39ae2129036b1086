/*
 * Builds the alliance building table from a parsed Hashtable and reads it by internal id, by
 * string id, or as type-filtered lists sorted for display; GetOneFortress builds on the list form.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigAllianceBuildings
{
	private Dictionary<string, AllianceBuildingStaticInfo> datas;
	private Dictionary<int, AllianceBuildingStaticInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<AllianceBuildingStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public AllianceBuildingStaticInfo Get(int internalId)
	{
		AllianceBuildingStaticInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	public AllianceBuildingStaticInfo Get(string id)
	{
		AllianceBuildingStaticInfo data = null;
		// A null id returns null instead of reaching TryGetValue, which throws on a null key.
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}

	/// <summary>
	/// The first fortress by internal id; null when the table has none.
	/// </summary>
	public AllianceBuildingStaticInfo GetOneFortress()
	{
		List<AllianceBuildingStaticInfo> fortresses = GetTotalBuildings(AllianceBuildingTypes.Alliance_Fortress);
		return fortresses.Count > 0 ? fortresses[0] : null;
	}

	public List<AllianceBuildingStaticInfo> GetTotalBuildings(AllianceBuildingTypes type)
	{
		return GetTotalBuildings((int)type);
	}

	/// <summary>
	/// The buildings of one type (every building for a negative type), by priority then internal id.
	/// </summary>
	public List<AllianceBuildingStaticInfo> GetTotalBuildings(int type = -1)
	{
		List<AllianceBuildingStaticInfo> list = new List<AllianceBuildingStaticInfo>();
		// Reads the internal-id map without a null check, so BuildDB must run first.
		foreach (AllianceBuildingStaticInfo info in dicByUniqueId.Values)
		{
			if (type < 0 || info.Type == type)
			{
				list.Add(info);
			}
		}
		// Example: priorities 2, 1 and 1 on internal ids 5, 9 and 3 sort as 3, 9, 5; the id
		// tie-break gives the list a fixed order.
		list.Sort((x, y) => x.Priority != y.Priority ? x.Priority.CompareTo(y.Priority) : x.internalId.CompareTo(y.internalId));
		return list;
	}
}
