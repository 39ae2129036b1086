/*
 * Loads enhancement curve rows from a table with a header row and answers progress queries against
 * them. BuildDB maps each column name to its position through the headers list. It then turns
 * every row whose key parses as an integer into an EnhanceCurveInfo. PushData files each row
 * twice, by internal id and inside a per-curve dictionary keyed by level, and also registers it
 * with ConfigManager.inst. ExpPercent and ExpPercentString treat a row whose Level equals its
 * curve's row count as the top level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class EnhanceCurveInfo 
{
    public const int InvalidID = 0;

    public int InternalId;
    public string ID;
    public int Curve;
    public int Level;
    public int EssenceTotal;
    public int EssenceDiff;
    public int EssenceSell;
    public double BenefitIncreasePercentage;
    public double CriticalChance;
    public int CriticalValue;
}

public class ConfigEnhance_Curve {
    private Dictionary<int, EnhanceCurveInfo> m_EnhanceCurveDict = new Dictionary<int, EnhanceCurveInfo>();
    /// <summary>
    /// Maps a curve number to a dictionary of level to row; the inner Count is taken as the number
    /// of levels in that curve.
    /// </summary>
    private Dictionary<int, Dictionary<int, EnhanceCurveInfo>> m_EnhanceCurveMatrix = new Dictionary<int, Dictionary<int, EnhanceCurveInfo>>();
	public ConfigEnhance_Curve()
    {
	
	}
	
	public void BuildDB(object res)
	{
		Hashtable jsonObject = res as Hashtable;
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
        // Column positions are looked up once by name, so rows can be read by index whatever the
        // column order.
        int idIndex = ConfigManager.GetIndex(headers, "id");
        int curveIndex = ConfigManager.GetIndex(headers, "curve");
        int levelIndex = ConfigManager.GetIndex(headers, "level");
        int essenceTotalIndex = ConfigManager.GetIndex(headers, "essence_total");
        int essenceDiffIndex = ConfigManager.GetIndex(headers, "essence_diff");
        int essenceSellIndex = ConfigManager.GetIndex(headers, "essence_sell");
        int benefitIncreasePercentageIndex = ConfigManager.GetIndex(headers, "benefit_increase_percent");
        int criticalChanceIndex = ConfigManager.GetIndex(headers, "critical_chance");
        int criticalValueIndex = ConfigManager.GetIndex(headers, "critical_value");

        // Removing the header entry leaves only data rows, and it must happen before the foreach
        // because a Hashtable can't be changed while it is being enumerated.
        jsonObject.Remove("headers");
        foreach (var key in jsonObject.Keys)
        {
            EnhanceCurveInfo enhanceCurveInfo = new EnhanceCurveInfo();
            // Rows whose key is not an integer are skipped; the parsed key becomes the internal
            // id.
            if (!int.TryParse(key.ToString(), out enhanceCurveInfo.InternalId))
            {
                continue;
            }

            ArrayList item = jsonObject[key] as ArrayList;
            if (null == item)
            {
                continue;
            }

            enhanceCurveInfo.ID = ConfigManager.GetString(item, idIndex);
            enhanceCurveInfo.Curve = ConfigManager.GetInt(item, curveIndex);
            enhanceCurveInfo.Level = ConfigManager.GetInt(item, levelIndex);
            enhanceCurveInfo.EssenceTotal = ConfigManager.GetInt(item, essenceTotalIndex);
            enhanceCurveInfo.EssenceDiff = ConfigManager.GetInt(item, essenceDiffIndex);
            enhanceCurveInfo.EssenceSell = ConfigManager.GetInt(item, essenceSellIndex);
            enhanceCurveInfo.BenefitIncreasePercentage = ConfigManager.GetDouble(item, benefitIncreasePercentageIndex);
            enhanceCurveInfo.CriticalChance = ConfigManager.GetDouble(item, criticalChanceIndex);
            enhanceCurveInfo.CriticalValue = ConfigManager.GetInt(item, criticalValueIndex);

            PushData(enhanceCurveInfo.InternalId, enhanceCurveInfo);
        }
    }
    public void Clear()
    {
        m_EnhanceCurveDict.Clear();
        m_EnhanceCurveMatrix.Clear();
    }

    public EnhanceCurveInfo GetData(int internalId)
    {
        if (m_EnhanceCurveDict.ContainsKey(internalId))
        {
            return m_EnhanceCurveDict[internalId];
        }
        return null;
    }

    public double ExpPercent(int internalId, double exp)
    {
        EnhanceCurveInfo enhanceCurveInfo = GetData(internalId);
        Dictionary<int, EnhanceCurveInfo> curveDict = null;
        m_EnhanceCurveMatrix.TryGetValue(enhanceCurveInfo.Curve, out curveDict);
        if (null != curveDict)
        {
            // A row whose Level equals the number of levels in its curve counts as full and
            // reports 1. Otherwise the result is exp divided by the essence for this level, e.g.
            // exp 50 with EssenceDiff 200 gives 0.25. With EssenceDiff 0 the double division gives
            // infinity or NaN instead of throwing.
            if (curveDict.Count == enhanceCurveInfo.Level)
            {
                return 1;
            }
            else
            {
                return exp / enhanceCurveInfo.EssenceDiff;
            }
        }
        // Returns 0 when the row's curve has no level dictionary.
        return 0;
    }

    public string ExpPercentString(int internalId, int exp)
    {
        EnhanceCurveInfo enhanceCurveInfo = GetData(internalId);
        Dictionary<int, EnhanceCurveInfo> curveDict = null;
        m_EnhanceCurveMatrix.TryGetValue(enhanceCurveInfo.Curve, out curveDict);
        if (null != curveDict)
        {
            if (curveDict.Count == enhanceCurveInfo.Level)
            {
                // At the top level both sides of the text show the EssenceDiff of the entry keyed
                // Level - 1. For example, a curve of 10 levels at Level 10 prints the level 9
                // value as "X/X".
                EnhanceCurveInfo maxCurveInfo = curveDict[enhanceCurveInfo.Level - 1];
                return string.Format("{0}/{1}", maxCurveInfo.EssenceDiff, maxCurveInfo.EssenceDiff);
            }
            return string.Format("{0}/{1}", exp, enhanceCurveInfo.EssenceDiff);
        }
        // Without a curve dictionary the text is "0/0".
        return string.Format("{0}/{1}", 0, 0);
    }

    private void PushData(int internalId, EnhanceCurveInfo curveInfo)
    {
        // A row whose internal id was already seen is ignored, so the first row wins. Within one
        // curve, a repeated Level makes the inner Add throw.
        if(!m_EnhanceCurveDict.ContainsKey(internalId))
        {
            m_EnhanceCurveDict.Add(internalId, curveInfo);

            Dictionary<int, EnhanceCurveInfo> curveDict = null;
            if (!m_EnhanceCurveMatrix.TryGetValue(curveInfo.Curve, out curveDict))
            {
                curveDict = new Dictionary<int, EnhanceCurveInfo>();
                m_EnhanceCurveMatrix.Add(curveInfo.Curve, curveDict);
            }
            curveDict.Add(curveInfo.Level, curveInfo);
            // Each stored row is also registered with the shared ConfigManager under its internal
            // id.
            ConfigManager.inst.AddData(internalId, curveInfo);
        }
    }    
}
