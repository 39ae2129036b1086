using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Json class
/// </summary>
public class FallenKnightRankRewardInfo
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
    /// rank type
    /// 0 - alliance
    /// 1 - individual
    /// </summary>
    [ConfigAttribute(Name = "type")]
    public int Type;

    /// <summary>
    /// rank min
    /// </summary>
    [ConfigAttribute(Name = "rank_min")]
    public long RankMin;

    /// <summary>
    /// rank max
    /// </summary>
    [ConfigAttribute(Name = "rank_max")]
    public long RankMax;

    /// <summary>
    /// fund
    /// </summary>
    [ConfigAttribute(Name = "fund")]
    public long Fund;

    /// <summary>
    /// honor
    /// </summary>
    [ConfigAttribute(Name = "honor")]
    public long Honor;

    /// <summary>
    /// ranking reward id 1
    /// </summary>
    [ConfigAttribute(Name = "reward_id_1")]
    public string RankReward_1;

    /// <summary>
    /// ranking reward value 1
    /// </summary>
    [ConfigAttribute(Name = "reward_value_1")]
    public long RankRewardValue_1;

    /// <summary>
    /// ranking reward id 2
    /// </summary>
    [ConfigAttribute(Name = "reward_id_2")]
    public string RankReward_2;

    /// <summary>
    /// ranking reward value 2
    /// </summary>
    [ConfigAttribute(Name = "reward_value_2")]
    public long RankRewardValue_2;

    /// <summary>
    /// ranking reward id 3
    /// </summary>
    [ConfigAttribute(Name = "reward_id_3")]
    public string RankReward_3;

    /// <summary>
    /// ranking reward value 3
    /// </summary>
    [ConfigAttribute(Name = "reward_value_3")]
    public long RankRewardValue_3;

    /// <summary>
    /// ranking reward id 4
    /// </summary>
    [ConfigAttribute(Name = "reward_id_4")]
    public string RankReward_4;

    /// <summary>
    /// ranking reward value 4
    /// </summary>
    [ConfigAttribute(Name = "reward_value_4")]
    public long RankRewardValue_4;

    /// <summary>
    /// ranking reward id 5
    /// </summary>
    [ConfigAttribute(Name = "reward_id_5")]
    public string RankReward_5;

    /// <summary>
    /// ranking reward value 5
    /// </summary>
    [ConfigAttribute(Name = "reward_value_5")]
    public long RankRewardValue_5;

    /// <summary>
    /// ranking reward id 6
    /// </summary>
    [ConfigAttribute(Name = "reward_id_6")]
    public string RankReward_6;

    /// <summary>
    /// ranking reward value 6
    /// </summary>
    [ConfigAttribute(Name = "reward_value_6")]
    public long RankRewardValue_6;
}

/// <summary>
/// config
/// </summary>
public class ConfigFallenKnightRankReward
{
    /// <summary>
    /// Ordinals match the Type column: 0 is alliance, 1 is individual.
    /// </summary>
    public enum RankType
    {
        AllianceRank,
        IndividualRank
    }

    /// <summary>
    /// store datas
    /// </summary>
    Dictionary<string, FallenKnightRankRewardInfo> datas;

    /// <summary>
    /// key - unique id
    /// val - information object
    /// </summary>
    Dictionary<int, FallenKnightRankRewardInfo> dicByUniqueId;

    List<FallenKnightRankRewardInfo> rankRewardList = new List<FallenKnightRankRewardInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        // Logs the whole raw table as JSON on every build.
        Debug.Log(Utils.Object2Json(res));
        var enumerator = datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
                continue;
            if (string.IsNullOrEmpty(enumerator.Current.ID))
                continue;
            // Rows with an empty ID are left out of the list, but they stay in the dictionaries.
            rankRewardList.Add(enumerator.Current);
        }
        rankRewardList.Sort(SortByID);
    }

    /// <summary>
    /// Get FallenKnightRankReward List
    /// </summary>
    /// <returns></returns>
    public List<FallenKnightRankRewardInfo> GetRankRewardList()
    {
        return rankRewardList;
    }

    /// <summary>
    /// Returns the lowest-ID row whose Type matches, or null when none matches.
    /// </summary>
    public FallenKnightRankRewardInfo GetFirstRankRewardInfo(RankType type)
    {
        for (int i = 0; i < rankRewardList.Count; i++)
        {
            if (rankRewardList[i].Type == (int)type)
            {
                return rankRewardList[i];
            }
        }
        return null;
    }

    public int SortByID(FallenKnightRankRewardInfo a, FallenKnightRankRewardInfo b)
    {
        return GetRankRewardInfoId(a.ID).CompareTo(GetRankRewardInfoId(b.ID));
    }

    /// <summary>
    /// IDs must be "activity_rank_reward_" followed by an integer, e.g. "activity_rank_reward_12"
    /// gives 12. Anything else makes int.Parse throw during the sort.
    /// </summary>
    private int GetRankRewardInfoId(string id)
    {
        return int.Parse(id.Replace("activity_rank_reward_", string.Empty));
    }
}
