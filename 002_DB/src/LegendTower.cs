/*
 * Loads legend tower levels and groups them by tower type so that a tower can be picked from hero
 * power. BuildDB parses rows with a fresh ConfigParse, then builds one list per type, each sorted
 * ascending by reqHeroPower through CompareTo. GetDataByPowerAndType walks a type's list from the
 * highest requirement down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Server;

[Config(Name = "legend_towers")]
public class LegendTowerInfo : IComparable<LegendTowerInfo>
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "type")]
	public string type;
	[Config(Name = "level")]
	public int level;
	[Config(Name = "req_hero_power")]
	public int reqHeroPower;
	[Config(Name = "req_id_1")]
	public int reqBuildingId1;
	[Config(Name = "req_value_1")]
	public int reqBuildingLevel1;
	[Config(Name = "req_id_2")]
	public int reqBuildingId2;
	[Config(Name = "req_value_2")]
	public int reqBUidlingLevel2;
	[Config(Name = "benefit_id_1")]
	public int benefitId1;
	[Config(Name = "benefit_value_1")]
	public float benefitValue1;
	[Config(Name = "benefit_id_2")]
	public int benefitId2;
	[Config(Name = "benefit_value_2")]
	public float benefitValue2;
	[Config(Name = "benefit_id_3")]
	public int benefitId3;
	[Config(Name = "benefit_value_3")]
	public float benefitValue3;
	
	/// <summary>
	/// Orders towers by ascending required hero power, which is the order list.Sort gives each
	/// per-type list.
	/// </summary>
	public int CompareTo(LegendTowerInfo other)
	{
		return this.reqHeroPower.CompareTo(other.reqHeroPower);
	}
}

public class ConfigLegendTower
{
	private Dictionary<string, LegendTowerInfo> datas;
    private Dictionary<int, LegendTowerInfo> dicByUniqueId;
	
	private Dictionary<string/*type*/, List<LegendTowerInfo>> towerList;
	public void BuildDB(object res)
	{		
		ConfigParse parse = new ConfigParse();
        parse.Parse<LegendTowerInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		// Grouped by tower type from the parsed rows, each list sorted by reqHeroPower.
		towerList = new Dictionary<string, List<LegendTowerInfo>>();
		foreach (LegendTowerInfo info in datas.Values)
		{
			// Rows without a type stay in the id lookups but can never be returned by
			// GetDataByPowerAndType.
			if (info.type == null)
			{
				continue;
			}
			List<LegendTowerInfo> list;
			if (!towerList.TryGetValue(info.type, out list))
			{
				list = new List<LegendTowerInfo>();
				towerList[info.type] = list;
			}
			list.Add(info);
		}
		foreach (List<LegendTowerInfo> list in towerList.Values)
		{
			list.Sort();
		}
	}

	/// <summary>
	/// Both GetData overloads index directly, so an unknown key throws KeyNotFoundException rather
	/// than returning null.
	/// </summary>
	public LegendTowerInfo GetData(string id)
	{		
		return datas[id];
	}
	
	public LegendTowerInfo GetData(int internalId)
	{		
		return dicByUniqueId[internalId];
	}
	
	/// <summary>
	/// Returns the row with the highest requirement strictly below power. With requirements 0, 100
	/// and 200, power 150 gives the 100 row, power 100 gives the 0 row because equality does not
	/// qualify, and power 0 gives null. An unknown type also gives null.
	/// </summary>
	public LegendTowerInfo GetDataByPowerAndType(string towerType, int power)
	{
		if(towerList.ContainsKey(towerType))
		{
			List<LegendTowerInfo> infos = towerList[towerType];
			for(int i=infos.Count-1;i>=0;i--)
			{
				if(infos[i].reqHeroPower < power)
				{
					return infos[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Empties the collections but keeps them allocated, so lookups after Clear throw
	/// KeyNotFoundException rather than NullReferenceException.
	/// </summary>
	public void Clear() {
		if (datas != null) {
            datas.Clear();
           
        }

        if (dicByUniqueId != null) {
           dicByUniqueId.Clear();
        }
		
		if(towerList != null)
		{
			towerList.Clear();
		}
	}
}
