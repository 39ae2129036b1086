/*
 * Loads the legend slot table, where each slot has a gold amount, into lookups by string id and
 * internal id, and reports how many slots were loaded.
 */
using System.Collections;
using System.Collections.Generic;

[Config(Name = "legend_slots")]
public class LegendSlotInfo {
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "gold")]
	public int Gold;
}

public class ConfigLegendSlot {
	private Dictionary<string, LegendSlotInfo> datas;
    private Dictionary<int, LegendSlotInfo> dicByUniqueId;
	
	ConfigParse parse = new ConfigParse();
	
	public void Clear() {
		if (datas != null) {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null) {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
	}
	
	public void BuildDB(object res) {
        parse.Parse<LegendSlotInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

 	public LegendSlotInfo GetLegendSlotInfo(int internalId) {
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
			
		return null;
	}

 	public LegendSlotInfo GetLegendSlotInfo(string id) {
		if (datas.ContainsKey(id))
			return datas[id];
			
		return null;
	}
	
	/// <summary>
	/// Counts rows by internal id, giving 0 before BuildDB or after Clear has nulled the lookup.
	/// </summary>
	public int GetTotalNum() {
		if(dicByUniqueId!=null)
		{
			return dicByUniqueId.Count;
		}
		return 0;
	}
}
