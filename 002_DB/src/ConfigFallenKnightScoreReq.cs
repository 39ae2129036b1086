using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Json class
/// </summary>
public class FallenKnightScoreReqInfo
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
    /// need self score
    /// </summary>
    [ConfigAttribute(Name = "need_self_score")]
    public long IndividualReqScore;

    /// <summary>
    /// need alliance score
    /// </summary>
    [ConfigAttribute(Name = "need_alliance_score")]
    public long AllianceReqScore;

    /// <summary>
    /// fund
    /// </summary>
    [ConfigAttribute(Name = "fund")]
    public long RewardFund;

    /// <summary>
    /// honor
    /// </summary>
    [ConfigAttribute(Name = "honor")]
    public long RewardHonor;

    /// <summary>
    /// score reward id 1
    /// </summary>
    [ConfigAttribute(Name = "reward_id_1")]
    public string RankReward_1;

    /// <summary>
    /// score reward value 1
    /// </summary>
    [ConfigAttribute(Name = "reward_value_1")]
    public string RankRewardValue_1;

    /// <summary>
    /// score reward id 2
    /// </summary>
    [ConfigAttribute(Name = "reward_id_2")]
    public string RankReward_2;

    /// <summary>
    /// score reward value 2
    /// </summary>
    [ConfigAttribute(Name = "reward_value_2")]
    public string RankRewardValue_2;

    /// <summary>
    /// score reward id 3
    /// </summary>
    [ConfigAttribute(Name = "reward_id_3")]
    public string RankReward_3;

    /// <summary>
    /// score reward value 3
    /// </summary>
    [ConfigAttribute(Name = "reward_value_3")]
    public string RankRewardValue_3;

    /// <summary>
    /// score reward id 4
    /// </summary>
    [ConfigAttribute(Name = "reward_id_4")]
    public string RankReward_4;

    /// <summary>
    /// score reward value 4
    /// </summary>
    [ConfigAttribute(Name = "reward_value_4")]
    public string RankRewardValue_4;

    /// <summary>
    /// score reward id 5
    /// </summary>
    [ConfigAttribute(Name = "reward_id_5")]
    public string RankReward_5;

    /// <summary>
    /// score reward value 5
    /// </summary>
    [ConfigAttribute(Name = "reward_value_5")]
    public string RankRewardValue_5;

    /// <summary>
    /// score reward id 6
    /// </summary>
    [ConfigAttribute(Name = "reward_id_6")]
    public string RankReward_6;

    /// <summary>
    /// score reward value 6
    /// </summary>
    [ConfigAttribute(Name = "reward_value_6")]
    public string RankRewardValue_6;
}

/// <summary>
/// config
/// </summary>
public class ConfigFallenKnightScoreReq
{
    /// <summary>
    /// store datas
    /// </summary>
    Dictionary<string, FallenKnightScoreReqInfo> datas;

    /// <summary>
    /// key - unique id
    /// val - information object
    /// </summary>
    Dictionary<int, FallenKnightScoreReqInfo> dicByUniqueId;

    List<FallenKnightScoreReqInfo> scoreReqList = new List<FallenKnightScoreReqInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightScoreReqInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        var enumerator = datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
                continue;
            if (string.IsNullOrEmpty(enumerator.Current.ID))
                continue;
            scoreReqList.Add(enumerator.Current);
        }
        scoreReqList.Sort(SortByID);
    }

    /// <summary>
    /// Get FallenKnightScoreReq List
    /// </summary>
    /// <returns></returns>
    public List<FallenKnightScoreReqInfo> GetScoreReqList()
    {
        return scoreReqList;
    }

    /// <summary>
    /// Get Achieved Score Info Index
    /// </summary>
    /// <param name="selfScore"></param>
    /// <param name="allianceScore"></param>
    /// <returns></returns>
    public int GetAchievedScoreInfoIndex(long selfScore, long allianceScore)
    {
        for (int i = 0; i < scoreReqList.Count; i++)
        {
            if (selfScore >= scoreReqList[i].IndividualReqScore && allianceScore >= scoreReqList[i].AllianceReqScore)
            {
                continue;
            }
            return i >= 1 ? i - 1 : 0;
        }
        return scoreReqList.Count - 1;
    }

    /// <summary>
    /// Linear search on "fallen_knight_score_req_" + id. Returns null when nothing matches.
    /// </summary>
    public FallenKnightScoreReqInfo GetData(int id)
    {
        for (int i = 0; i < scoreReqList.Count; i++)
        {
            if (scoreReqList[i].ID.Equals("fallen_knight_score_req_" + id))
            {
                return scoreReqList[i];
            }
        }
        return null;
    }

    public int SortByID(FallenKnightScoreReqInfo a, FallenKnightScoreReqInfo b)
    {
        return GetScoreInfoId(a.ID).CompareTo(GetScoreInfoId(b.ID));
    }

    public int GetScoreInfoId(FallenKnightScoreReqInfo info)
    {
        return GetScoreInfoId(info.ID);
    }

    private int GetScoreInfoId(string id)
    {
        // IDs must be "fallen_knight_score_req_" followed by an integer, e.g.
        // "fallen_knight_score_req_7" gives 7. Anything else makes int.Parse throw.
        return int.Parse(id.Replace("fallen_knight_score_req_", string.Empty));
    }
}
