/*
 * Parses world encounter rows into tables keyed by the "id" string and by a long internal id, and
 * returns matching rows or null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigWorldEncounter
{
	Dictionary<string, WorldEncounterData> datas;
    Dictionary<long, WorldEncounterData> dicByUniqueId;
  	ConfigParse parse = new ConfigParse();

	public ConfigWorldEncounter()
	{
  	}

    public void BuildDB(object res)
    {
        // The key field here is the lowercase "id", and the internal-id table uses long keys.
        parse.Parse<WorldEncounterData, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
    }

	/// <summary>
	/// Returns null both before BuildDB or after Clear and for an unknown id.
	/// </summary>
	public WorldEncounterData GetData(long internalId)
	{
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
            return dicByUniqueId[internalId];
        return null;
	}

    /// <summary>
    /// datas is not null-checked, so this throws before BuildDB or after Clear.
    /// </summary>
    public WorldEncounterData GetData(string id)
    {
        if(datas.ContainsKey(id))
            return datas[id];
        return null;
    }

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
