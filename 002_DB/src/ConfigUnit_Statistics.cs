/*
 * Parses the unit statistics config table through BuildDB and finds units by internal id, by
 * string id, by class and tier, or by the building type that trains them. The id lookups return
 * null until BuildDB has run; the building query needs it to have run.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigUnit_Statistics
{
	private Dictionary<string, Unit_StatisticsInfo> datas;
	private Dictionary<int, Unit_StatisticsInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Unit_StatisticsInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Unit_StatisticsInfo GetData(int internalId)
	{
		Unit_StatisticsInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	public Unit_StatisticsInfo GetData(string id)
	{
		Unit_StatisticsInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}

	/// <summary>
	/// A class's unit of a tier, by the id "class_tTier".
	/// </summary>
	public Unit_StatisticsInfo GetData(string unitClass, int tier)
	{
		// For example, class "infantry" with tier 2 builds the id "infantry_t2"; an id with no row
		// gives null.
		return GetData(unitClass + "_t" + tier);
	}

	/// <summary>
	/// The units that a kind of building trains, by priority.
	/// </summary>
	public List<Unit_StatisticsInfo> GetAllUnitStaticsticsInfosByBuildingType(string buildingType)
	{
		List<Unit_StatisticsInfo> list = new List<Unit_StatisticsInfo>();
		foreach (Unit_StatisticsInfo info in dicByUniqueId.Values)
		{
			if (info.FromBuildingType == buildingType)
			{
				list.Add(info);
			}
		}
		// Sorts ascending by Priority; List.Sort is not stable, so rows with equal priority may
		// come back in any order.
		list.Sort((x, y) => x.Priority.CompareTo(y.Priority));
		return list;
	}
}
