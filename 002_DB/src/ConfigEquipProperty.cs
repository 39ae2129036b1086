/*
 * Loads equipment property rows, each tied to an equip_id and an enhance level, and indexes them
 * by internal id and by equip_id. BuildDB groups the rows into per-equipment lists. The level
 * lookup scans one equipment's list for a matching enhance level.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigEquipmentPropertyInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "equip_id")]
    public int equipID;
    [Config(Name = "enhance_level")]
    public int enhanceLevel;
    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefits;
    [Config(Name = "scroll_id")]
    public int scrollID;
    [Config(Name = "steel_value")]
    public int steelValue;
}

public class ConfigEquipmentProperty
{	
	private Dictionary<string, ConfigEquipmentPropertyInfo> datas;
	private Dictionary<int, ConfigEquipmentPropertyInfo> dicByUniqueId;
    /// <summary>
    /// Lists keep the enumeration order of dicByUniqueId; rows are not sorted by enhance level.
    /// </summary>
    private Dictionary<int, List<ConfigEquipmentPropertyInfo>> dicByEquipID;
    private ConfigParse parse = new ConfigParse();
	
    public void BuildDB(object res)
	{		
		parse.Parse<ConfigEquipmentPropertyInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
        dicByEquipID = new Dictionary<int, List<ConfigEquipmentPropertyInfo>>();
	    // Rows are grouped from the internal-id table, creating each equipment's list the first
	    // time its equip_id appears.
	    foreach (var cfg in dicByUniqueId)
	    {
	        if (!dicByEquipID.ContainsKey(cfg.Value.equipID))
	        {
	            dicByEquipID.Add(cfg.Value.equipID, new List<ConfigEquipmentPropertyInfo>());
            }
	        dicByEquipID[cfg.Value.equipID].Add(cfg.Value);
	    }
	}

    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown id instead of returning null.
    /// </summary>
    public ConfigEquipmentPropertyInfo GetData(int internalID)
	{
		return dicByUniqueId[internalID];
	}

    /// <summary>
    /// Runs a linear scan of one equipment's rows. If equip 7 has rows for levels 0 to 3, asking
    /// for 2 returns that row and asking for 5 returns null. An unknown equipID throws
    /// KeyNotFoundException.
    /// </summary>
    public ConfigEquipmentPropertyInfo GetDataByEquipIDAndEnhanceLevel(int equipID,int enhanceLevel)
    {
        for (int i = 0; i < dicByEquipID[equipID].Count; i++)
        {
            if (dicByEquipID[equipID][i].enhanceLevel == enhanceLevel)
            {
                return dicByEquipID[equipID][i];
            }
        }

        return null;
    }
	
	/// <summary>
	/// dicByEquipID is left filled when the parsed tables are dropped.
	/// </summary>
	public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }
}
