/*
 * Holds the daily activity configuration: activity definitions keyed by id, a list of
 * score-threshold reward tiers, and reward factor rows per stronghold level. Each BuildDB_ method
 * parses a Hashtable with its own ConfigParse instance. Each build must run before the getters
 * that read its table, because those getters don't check for null. Reward tiers are sorted by
 * required score, and each tier gets a Ratio of its score over the highest one, which MaxPoint
 * also exposes.
 */
using System.Collections.Generic;

public class DailyActiveRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "req_score")]
    public int RequrieScore;
    [Config(Name = "wood")]
    public int RewardWood;
    [Config(Name = "food")]
    public int RewardFood;
    [Config(Name = "ore")]
    public int RewardOre;
    [Config(Name = "silver")]
    public int RewardSilver;
    [Config(Name = "lordexp")]
    public int RewardLordExp;
    [Config(Name = "dragonexp")]
    public int RewardDragonExp;
    [Config(Name = "reward_id_1")]
    public int RewardItem1;
    [Config(Name = "reward_value_1")]
    public float RewardItemValue1;
    [Config(Name = "reward_id_2")]
    public int RewardItem2;
    [Config(Name = "reward_value_2")]
    public float RewardItemValue2;
    [Config(Name = "reward_id_3")]
    public int RewardItem3;
    [Config(Name = "reward_value_3")]
    public float RewardItemValue3;

    /// <summary>
    /// Fraction of the highest tier's required score, filled in by BuildDB_DailyActiveRewardInfo;
    /// the last tier always gets 1.
    /// </summary>
    public float Ratio{ get; set;}
}

/// <summary>
/// One row per stronghold level; GetCurrentRewardFactor finds the row through the
/// StrongholdLevel-keyed dictionary.
/// </summary>
public class DailyRewardFactor
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "stronghold_level")]
    public int StrongholdLevel;
    [Config(Name = "daily_reward_wood")]
    public float RewardWoodFactor;
    [Config(Name = "daily_reward_food")]
    public float RewardFoodFactor;
    [Config(Name = "daily_reward_ore")]
    public float RewardOreFactor;
    [Config(Name = "daily_reward_silver")]
    public float RewardSilverFactor;
    [Config(Name = "daily_reward_lordexp")]
    public float RewardLordEXPFactor;
    [Config(Name = "daily_reward_dragonexp")]
    public float RewardDragonEXPFactor;
    [Config(Name = "daily_reward_item_1")]
    public float RewardItemFactor1;
    [Config(Name = "daily_reward_item_2")]
    public float RewardItemFactor2;
    [Config(Name = "daily_reward_item_3")]
    public float RewardItemFactor3;
}
public class ConfigDailyActivy
{
    private Dictionary<int, DailyActivyInfo> dailyActivies;
    private List<DailyActiveRewardInfo> dailyActivyRewardList;
    private Dictionary<int, DailyRewardFactor> dailyRewardFactors;
    private Dictionary<int, DailyRewardFactor> levle2dailyRewardFactors;
    ConfigParse parse = new ConfigParse();
    ConfigParse parse1 = new ConfigParse();
    ConfigParse parse2 = new ConfigParse();

    /// <summary>
    /// Stays 0 until a non-empty reward list has been built.
    /// </summary>
    private int _maxPoint = 0;
    public void BuildDB_DailyActivyInfo(System.Object res)
    {
        parse.Parse<DailyActivyInfo>(res as System.Collections.Hashtable, out dailyActivies);
    }
    public void BuildDB_DailyActiveRewardInfo(System.Object res)
    {
        parse1.Parse<DailyActiveRewardInfo>(res as System.Collections.Hashtable, out dailyActivyRewardList);
        // Sorting ascending by RequrieScore puts the highest threshold last, which the max lookup
        // below relies on.
        dailyActivyRewardList.Sort(CompareFunc);

        if(dailyActivyRewardList.Count > 0)
        {
            int maxPoint = dailyActivyRewardList[dailyActivyRewardList.Count - 1].RequrieScore;
            _maxPoint = maxPoint;
            for(int i = 0;i< dailyActivyRewardList.Count;i++)
            {
                var item = dailyActivyRewardList[i];
                // For example, thresholds 20, 50 and 100 give ratios 0.2, 0.5 and 1.0.
                item.Ratio = (float)item.RequrieScore / maxPoint;
            }
        }
    }

    public int MaxPoint
    {
        get { return _maxPoint; }
    }

    /// <summary>
    /// Orders ascending by required score; List.Sort is unstable, so tiers with equal scores have
    /// no fixed order.
    /// </summary>
    int CompareFunc(DailyActiveRewardInfo a, DailyActiveRewardInfo b)
    {
        return a.RequrieScore.CompareTo(b.RequrieScore);
    }

    public void BuildDB_DailyRewardFactor(System.Object res)
    {
        // The field name "StrongholdLevel" selects the key of levle2dailyRewardFactors, so rows
        // can be fetched by level rather than by internal id.
        parse2.Parse<DailyRewardFactor,int>(res as System.Collections.Hashtable, "StrongholdLevel", out levle2dailyRewardFactors,out dailyRewardFactors);
    }
    
    /// <summary>
    /// Scans linearly and matches on internalId, not on the list position, because the list has
    /// been re-sorted by score; returns null if no tier matches.
    /// </summary>
    public DailyActiveRewardInfo GetDailyActiveRewardInfo(int id)
    {
        for(int i = 0 ;i< dailyActivyRewardList.Count;i++)
        {
            if(dailyActivyRewardList[i].internalId == id)
            {
                return dailyActivyRewardList[i];
            }
        }
        return null;
    }

    public DailyRewardFactor GetCurrentRewardFactor()
    {
        // Reads the player's current stronghold level; the result is null when the table has no
        // row for that level.
        int level = CityManager.inst.mStronghold.mLevel;
        DailyRewardFactor factor = null;
        if(levle2dailyRewardFactors.ContainsKey(level))
        {
            factor = levle2dailyRewardFactors[level];
        }
        return factor;
    }

    public List<DailyActiveRewardInfo> GetTotalRewardList()
    {
        // Returns the stored sorted list itself, so changes made by a caller alter the tiers that
        // every later call sees.
        return dailyActivyRewardList;
    }

    public List<DailyActivyInfo> GetTotalActivyInfos()
    {
        // Copies the values into a new list on each call; the order follows dictionary
        // enumeration, not id order.
        List<DailyActivyInfo> list = new List<DailyActivyInfo>();
        using (var itor = dailyActivies.GetEnumerator())
        {
            while(itor.MoveNext())
            {
                list.Add(itor.Current.Value);
            }
        }
        return list;
    }

    public DailyActivyInfo GetDailyActivyInfo(int id)
    {
        // Returns null for an id that is not in the table.
        if(dailyActivies.ContainsKey(id))
        {
            return dailyActivies[id];
        }
        return null;
    }
    /// <summary>
    /// Empties the activity, reward tier and factor tables in place; the null checks let it run
    /// before any build.
    /// </summary>
    public void Clear()
    {
        if (dailyActivies != null)
            dailyActivies.Clear();
        if (dailyActivyRewardList != null)
            dailyActivyRewardList.Clear();

        if (dailyRewardFactors != null)
            dailyRewardFactors.Clear();
    }
}
