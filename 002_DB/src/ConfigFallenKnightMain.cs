using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Json class
/// </summary>
public class FallenKnightMainInfo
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
    /// 0 - othes
    /// 1 - lord
    /// </summary>
    [ConfigAttribute(Name = "type")]
    public int Type;

    /// <summary>
    /// monster name
    /// </summary>
    [ConfigAttribute(Name = "name")]
    public string Name;

    /// <summary>
    /// monster image
    /// </summary>
    [ConfigAttribute(Name = "image")]
    public string Image;

    /// <summary>
    /// monster level
    /// </summary>
    [ConfigAttribute(Name = "level")]
    public int Level;

    /// <summary>
    /// monster invade time
    /// </summary>
    [ConfigAttribute(Name = "invade_time")]
    public int InvadeTime;

    /// <summary>
    /// monster troop count
    /// </summary>
    [ConfigAttribute(Name = "troop_count")]
    public int TroopCount;

    /// <summary>
    /// lord count
    /// </summary>
    [ConfigAttribute(Name = "lord_count")]
    public int LordCount;

    /// <summary>
    /// score
    /// </summary>
    [ConfigAttribute(Name = "score")]
    public long Score;

    /// <summary>
    /// speed rate
    /// </summary>
    [ConfigAttribute(Name = "speed_rate")]
    public float SpeedRate;

    /// <summary>
    /// win kill rate
    /// </summary>
    [ConfigAttribute(Name = "win_kill_rate")]
    public float WinKillRate;

    /// <summary>
    /// units
    /// </summary>
    [ConfigAttribute(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup Units;

    /// <summary>
    /// max round count
    /// </summary>
    [ConfigAttribute(Name = "max_round")]
    public int MaxRound;

    /// <summary>
    /// npc id
    /// </summary>
    [ConfigAttribute(Name = "npc_id")]
    public string NpcId;
}

/// <summary>
/// config
/// </summary>
public class ConfigFallenKnightMain
{
    /// <summary>
    /// store datas
    /// </summary>
    Dictionary<string, FallenKnightMainInfo> datas;

    /// <summary>
    /// key - unique id
    /// val - information object
    /// </summary>
    Dictionary<int, FallenKnightMainInfo> dicByUniqueId;

    /// <summary>
    /// Filled once in BuildDB. BuildDB appends, so a second build on the same instance duplicates
    /// the entries.
    /// </summary>
    List<FallenKnightMainInfo> mainInfoList = new List<FallenKnightMainInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        var enumerator = datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
                continue;
            if (string.IsNullOrEmpty(enumerator.Current.ID))
                continue;
            mainInfoList.Add(enumerator.Current);
        }
        // Sorted by numeric ID so that the wave order follows the table ids.
        mainInfoList.Sort(SortByID);
    }


    /// <summary>
    /// Get FallenKnightMain List
    /// </summary>
    /// <returns></returns>
    public List<FallenKnightMainInfo> GetFallenKnightMainList()
    {
        // Returns the same stored list each time; callers that modify it change it for everyone.
        return mainInfoList;
    }

    public int SortByID(FallenKnightMainInfo a, FallenKnightMainInfo b)
    {
        // IDs must be plain integers or int.Parse throws.
        int idA = int.Parse(a.ID);
        int idB = int.Parse(b.ID);

        return idA.CompareTo(idB);
    }
}
