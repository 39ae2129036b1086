/*
 * Loads dragon rows from a parsed config Hashtable and answers level-based queries over them.
 * BuildDB must run before any getter. It fills the string-keyed and internal-id tables through
 * ConfigParse, then copies each row into the dragons list and the level table. Tendency-skill and
 * slot queries scan for the lowest level that meets a condition, and return int.MaxValue when no
 * row does. Clear empties and drops only the two parsed tables; the list and the level table stay
 * filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "exp")]
    public int exp;
    [Config(Name = "level_boost")]
    public float level_boost;
    [Config(Name = "age")]
    public int age;
    [Config(Name = "power")]
    public int power;
    [Config(Name = "skill_slot")]
    public int skill_slot;
    [Config(Name = "tendency_min")]
    public int tendency_min;
    [Config(Name = "min_light_1")]
    public float min_light_1;
    [Config(Name = "min_light_2")]
    public float min_light_2;
    [Config(Name = "min_dark_1")]
    public float min_dark_1;
    [Config(Name = "min_dark_2")]
    public float min_dark_2;
    [Config(Name = "tendency_skill_level")]
	public int tendency_skill_level;
    [Config(Name = "tendency_skill_rate")]
    public float tendency_skill_rate;

    /// <summary>
    /// CustomParse with CustomType marks this column to be built into a Reward object rather than
    /// converted as a plain value.
    /// </summary>
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}

public class ConfigDragon
{
	Dictionary<string, DragonInfo> datas;
	Dictionary<int, DragonInfo> dicByUniqueId;
    /// <summary>
    /// Holds one row per level; Dictionary.Add throws ArgumentException if two rows share a level,
    /// so BuildDB fails on duplicate levels.
    /// </summary>
    Dictionary<int, DragonInfo> dicByLevel;
	ConfigParse parse = new ConfigParse();
    /// <summary>
    /// Created with the object and appended to by BuildDB; Clear does not empty it.
    /// </summary>
    List<DragonInfo> dragons = new List<DragonInfo>();

	public ConfigDragon()
	{
  	}

    public void BuildDB(object res)
    {
		// "ID" names the key field; the parse yields both the string-keyed table and the
		// internal-id table in one pass.
		parse.Parse<DragonInfo,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        dicByLevel = new Dictionary<int, DragonInfo>();
        foreach (var kvp in datas)
        {
            dragons.Add(kvp.Value);
            dicByLevel.Add(kvp.Value.level, kvp.Value);
        }
    }

    public List<DragonInfo> GetDragonInfoList()
    {
        return dragons;
    }

	/// <summary>
	/// Returns null both before BuildDB or after Clear, when the table is null, and for an unknown
	/// id.
	/// </summary>
	public DragonInfo GetDragonInfo(int internalId)
	{
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
            return dicByUniqueId[internalId];
        return null;
	}

    /// <summary>
    /// Unlike the internal-id overload, datas is not null-checked, so this throws
    /// NullReferenceException before BuildDB or after Clear.
    /// </summary>
    public DragonInfo GetDragonInfo(string id)
    {
        if (datas.ContainsKey(id))
            return datas[id];
        return null;
    }

    public DragonInfo GetDragonInfoByLevel(int level)
    {
        if (dicByLevel.ContainsKey(level))
            return dicByLevel[level];
        return null;
    }
	
	/// <summary>
	/// Gives the lowest dragon level whose tendency_skill_level equals the argument; rows at levels
	/// 5 and 8 with tendency_skill_level 2 give 5, and no match gives int.MaxValue.
	/// </summary>
	public int GetDragonTendencySkillLevelLimit(int tendencySkillLevel)
	{
		var dragonInfos = GetDragonInfosByTendencySkillLevel(tendencySkillLevel);
		
		int level = int.MaxValue;
		
		for (int i = 0; i < dragonInfos.Count; i++)
		{
			if (dragonInfos[i].level < level)
			{
				level = dragonInfos[i].level;
			}
		}
		
		return level;
	}
	
	/// <summary>
	/// With no matching row the limit is int.MaxValue, which normally has no entry in the level
	/// table, so the result is null.
	/// </summary>
	public DragonInfo GetDragonTendencySkillUnlockLevel(int tendencySkillLevel)
	{
		int level = GetDragonTendencySkillLevelLimit(tendencySkillLevel);
		return GetDragonInfoByLevel(level);
	}

	/// <summary>
	/// The dictionary acts as a set, so this counts distinct tendency_skill_level values: 0, 1, 1,
	/// 2 gives 3.
	/// </summary>
	public int GetDragonTendencySkillLevelCount()
	{
		Dictionary<int, int> additionalSkillLevels = new Dictionary<int, int>();

		for (int i = 0; i < dragons.Count; i++)
		{
			additionalSkillLevels[dragons[i].tendency_skill_level] = dragons[i].tendency_skill_level;
		}

		return additionalSkillLevels.Count;
	}
	
	private List<DragonInfo> GetDragonInfosByTendencySkillLevel(int tendencySkillLevel)
	{
		List<DragonInfo> ret = new List<DragonInfo>();
		
		for (int i = 0; i < dragons.Count; i++)
		{
			DragonInfo dragonInfo = dragons[i];
			if (dragonInfo.tendency_skill_level == tendencySkillLevel)
			{
				ret.Add(dragonInfo);
			}
		}
		
		return ret;
	}

    /// <summary>
    /// slotIndex is zero-based while skill_slot is a count, hence the +1; slotIndex 0 returns the
    /// lowest level with at least one slot, and int.MaxValue if no row qualifies.
    /// </summary>
    public int GetSlotUnlockLevel(int slotIndex)
    {
        int skillSlot = slotIndex + 1;
        int level = int.MaxValue;
        foreach (var kvp in datas)
        {
            var row = kvp.Value;
            if (row.skill_slot >= skillSlot)
            {
                level = System.Math.Min(row.level, level);
            }
        }
        return level;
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
