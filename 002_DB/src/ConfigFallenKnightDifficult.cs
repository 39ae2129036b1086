using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Json class
/// </summary>
public class FallenKnightDifficultInfo
{
    /// <summary>
    /// save unique id
    /// </summary>
    public int internalId;

    /// <summary>
    /// string id
    /// </summary>
    [ConfigAttribute(Name = "id")]
    public string ID;

    /// <summary>
    /// require score
    /// </summary>
    [ConfigAttribute(Name = "require_score")]
    public long RequireScore;

    /// <summary>
    /// difficult_rate
    /// </summary>
    [ConfigAttribute(Name = "difficult_rate")]
    public float DifficultRate;

    /// <summary>
    /// score rate
    /// </summary>
    [ConfigAttribute(Name = "score_rate")]
    public float ScoreRate;
}

/// <summary>
/// config
/// </summary>
public class ConfigFallenKnightDifficult
{
    /// <summary>
    /// store datas
    /// </summary>
    Dictionary<string, FallenKnightDifficultInfo> datas;

    /// <summary>
    /// key - unique id
    /// val - information object
    /// </summary>
    Dictionary<int, FallenKnightDifficultInfo> dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightDifficultInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    /// <summary>
    /// Get FallenKnightDifficult List
    /// </summary>
    /// <returns></returns>
    public List<FallenKnightDifficultInfo> GetFallenKnightDifficultList()
    {
        // Builds a fresh list on each call, skipping rows with an empty ID, sorted by numeric ID.
        List<FallenKnightDifficultInfo> difficultInfoList = new List<FallenKnightDifficultInfo>();
        var enumerator = datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
                continue;
            if (string.IsNullOrEmpty(enumerator.Current.ID))
                continue;
            difficultInfoList.Add(enumerator.Current);
        }
        difficultInfoList.Sort(SortByID);
        return difficultInfoList;
    }

    public int SortByID(FallenKnightDifficultInfo a, FallenKnightDifficultInfo b)
    {
        // IDs must be plain integers or int.Parse throws. The numeric order puts "3" before "10",
        // where string order would not.
        int idA = int.Parse(a.ID);
        int idB = int.Parse(b.ID);

        return idA.CompareTo(idB);
    }


}
