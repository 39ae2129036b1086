/*
 * Loads gambling chest rows with six quality chance values each and serves them by internal id.
 * BuildDB finds column positions from the headers list. It skips rows whose key isn't an integer
 * or whose value isn't a row list, and stores the rest in one dictionary. Values exposes that
 * dictionary's live value collection, so it reflects later Clear or BuildDB calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class GamblingChest
{
    public int InternalID;
    public string ID;
    /// <summary>
    /// The six chance fields match the quality_1_chance to quality_6_chance columns in order.
    /// </summary>
    public double QualityChance1;
    public double QualityChance2;
    public double QualityChance3;
    public double QualityChance4;
    public double QualityChance5;
    public double QualityChance6;
}

public class ConfigGamblingChest
{
    private Dictionary<int, GamblingChest> m_ChestDict = new Dictionary<int, GamblingChest>();

    public Dictionary<int, GamblingChest>.ValueCollection Values
    {
        get
        {
            return m_ChestDict.Values;
        }
    }

    public ConfigGamblingChest()
    {

    }

    public void BuildDB(object result)
    {
        Hashtable jsonObject = result as Hashtable;
        if (null == jsonObject)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }
        ArrayList headers = jsonObject["headers"] as ArrayList;
        if (null == headers)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
            return;
        }
        int idIndex = ConfigManager.GetIndex(headers, "id");
        int equipTypeIndex = ConfigManager.GetIndex(headers, "equip_type");
        int q1ChanceIndex = ConfigManager.GetIndex(headers, "quality_1_chance");
        int q2ChanceIndex = ConfigManager.GetIndex(headers, "quality_2_chance");
        int q3ChanceIndex = ConfigManager.GetIndex(headers, "quality_3_chance");
        int q4ChanceIndex = ConfigManager.GetIndex(headers, "quality_4_chance");
        int q5ChanceIndex = ConfigManager.GetIndex(headers, "quality_5_chance");
        int q6ChanceIndex = ConfigManager.GetIndex(headers, "quality_6_chance");

        // Taken out before the loop because the Hashtable can't change during enumeration, and
        // only data rows should be iterated.
        jsonObject.Remove("headers");

        foreach (var key in jsonObject.Keys)
        {
            GamblingChest chestInfo = new GamblingChest();

            // The row key is parsed directly into InternalID, and rows with non-numeric keys are
            // skipped.
            if (!int.TryParse(key.ToString(), out chestInfo.InternalID))
            {
                continue;
            }


            ArrayList item = jsonObject[key] as ArrayList;
            if (null == item)
            {
                continue;
            }

            chestInfo.ID = ConfigManager.GetString(item, idIndex);
            chestInfo.QualityChance1 = ConfigManager.GetDouble(item, q1ChanceIndex);
            chestInfo.QualityChance2 = ConfigManager.GetDouble(item, q2ChanceIndex);
            chestInfo.QualityChance3 = ConfigManager.GetDouble(item, q3ChanceIndex);
            chestInfo.QualityChance4 = ConfigManager.GetDouble(item, q4ChanceIndex);
            chestInfo.QualityChance5 = ConfigManager.GetDouble(item, q5ChanceIndex);
            chestInfo.QualityChance6 = ConfigManager.GetDouble(item, q6ChanceIndex);
           

            // Dictionary.Add throws on a repeated internal id, so a second BuildDB without Clear
            // fails on the first row already present.
            m_ChestDict.Add(chestInfo.InternalID, chestInfo);
        }
    }

    public void Clear()
    {
        m_ChestDict.Clear();
    }

    public GamblingChest GetData(int internalId)
    {
        GamblingChest chest = null;
        // TryGetValue leaves chest null for an unknown id, and that null is returned.
        m_ChestDict.TryGetValue(internalId, out chest);
        return chest;
    }
}
