/*
 * Loads dragon skill level rows and indexes them by string id, internal id, and group plus level.
 * BuildDB fills these tables, a flat list, and the nested group table; every lookup depends on it
 * having run. The upgrade checks find the row one level above a skill. CheckCanUpgrade then
 * compares that row's dark or light cost against the player's points. The max-level lookup
 * combines ids from the player's skill store with this table through ConfigManager.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DB;

public class ConfigDragonSkillMainInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "group_id")]
    public int group_id;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "req_id")]
    public int req_id;
    [Config(Name = "req_dragon_level")]
    public int req_dragon_level;
    [Config(Name = "dark")]
    public int dark;
    [Config(Name = "light")]
    public int light;

    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefit;
    [Config(Name = "power")]
    public int power;
}

public class ConfigDragonSkillMain
{	
	Dictionary<string, ConfigDragonSkillMainInfo> datas;
	Dictionary<int, ConfigDragonSkillMainInfo> dicByUniqueId;
    ConfigParse parse = new ConfigParse();
    List<ConfigDragonSkillMainInfo> dragonSkills = new List<ConfigDragonSkillMainInfo>();

    /// <summary>
    /// Maps group_id to level to row; the inner Add throws ArgumentException if one group has two
    /// rows with the same level.
    /// </summary>
    Dictionary<int, Dictionary<int, ConfigDragonSkillMainInfo>> skillMainInfoListofGroup = new Dictionary<int, Dictionary<int, ConfigDragonSkillMainInfo>>();
    
    public List<ConfigDragonSkillMainInfo> DragonSkills
    {
        get { return dragonSkills; }
    }
    
	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonSkillMainInfo,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
        foreach (var kvp in datas)
        {
            dragonSkills.Add(kvp.Value);
            if (!skillMainInfoListofGroup.ContainsKey(kvp.Value.group_id))
            {
                skillMainInfoListofGroup.Add(kvp.Value.group_id, new Dictionary<int, ConfigDragonSkillMainInfo>());
            }
            skillMainInfoListofGroup[kvp.Value.group_id].Add(kvp.Value.level, kvp.Value);
        }
    }
    
    /// <summary>
    /// TryGetValue leaves cfg null for an unknown id.
    /// </summary>
    public ConfigDragonSkillMainInfo GetSkillMainInfo(int internalID)
    {
        ConfigDragonSkillMainInfo cfg = null;
        dicByUniqueId.TryGetValue(internalID, out cfg);
        return cfg;
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for a group with no rows.
    /// </summary>
    public Dictionary<int,ConfigDragonSkillMainInfo> GetSkillMainInfosofGroup(int groupID)
    {
        return skillMainInfoListofGroup[groupID];
    }

    /// <summary>
    /// An unknown group throws KeyNotFoundException; a known group without that level returns null.
    /// </summary>
    public ConfigDragonSkillMainInfo GetSkillMainInfoofGrounpofLevel(int groupID,int level)
    {
        if (skillMainInfoListofGroup[groupID].ContainsKey(level))
        {
            return skillMainInfoListofGroup[groupID][level];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A group's first level is either 0 or 1, so level 0 is tried first, then level 1. The result
    /// is null if the group has neither.
    /// </summary>
    public ConfigDragonSkillMainInfo GetCurrentMinLevSkillByGrounpId(int groupId)
    {
        ConfigDragonSkillMainInfo skillMainInfo1 = GetSkillMainInfoofGrounpofLevel(groupId, 0);

        if (skillMainInfo1 != null)
        {
            return skillMainInfo1;
        }
        else
        {
            return GetSkillMainInfoofGrounpofLevel(groupId,1);
        }
    }
    
    /// <summary>
    /// Each value returned for the group is cast to int and looked up as an internal skill id. The
    /// rows are sorted by ascending level, so the last one is the highest. The result is null when
    /// the store returns null or an empty list.
    /// </summary>
    public ConfigDragonSkillMainInfo GetCurrentMaxLevSkillByGrounpId(int groupId)
    {
        List<long> groupIds = DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(groupId);
        if (groupIds == null)
        {
            return null;
        }

        List<ConfigDragonSkillMainInfo> cfgDataList = new List<ConfigDragonSkillMainInfo>();
        for (int i = 0; i < groupIds.Count; i++)
        {
            int groupID = (int)groupIds[i];
            cfgDataList.Add(ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(groupID));
        }
        cfgDataList.Sort(CompareByLevl);
        if (cfgDataList.Count > 0)
        {
            return cfgDataList[cfgDataList.Count - 1];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// A skill counts as max level when its group has no row at level + 1; a level 3 skill with no
    /// level 4 row returns true. skillId must exist, since a null row is dereferenced.
    /// </summary>
    public bool CheckIsMaxLev(int skillId)
    {
        ConfigDragonSkillMainInfo skillMainInfo = GetSkillMainInfo(skillId);
        ConfigDragonSkillMainInfo cfgMain = GetSkillMainInfoofGrounpofLevel(skillMainInfo.group_id, skillMainInfo.level + 1);
        if (cfgMain == null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dark cost is checked first; if the next level has dark &gt; 0, only DarkPoint is compared
    /// and light is ignored. With dark 50 and DarkPoint 40 the result is false. No cost gives true;
    /// no next level gives false.
    /// </summary>
    public bool CheckCanUpgrade(int skillId)
    {
        ConfigDragonSkillMainInfo skillMainInfo = GetSkillMainInfo(skillId);
        ConfigDragonSkillMainInfo cfgMain = GetSkillMainInfoofGrounpofLevel(skillMainInfo.group_id,skillMainInfo.level + 1);
        if (cfgMain == null)
        {
            return false;
        }
        if (cfgMain.dark > 0)
        {
           return cfgMain.dark <= PlayerData.inst.dragonData.DarkPoint;
        }
        else if (cfgMain.light > 0)
        {
           return cfgMain.light <= PlayerData.inst.dragonData.LightPoint;
        }
        else
        {
            return true;
        }

    }
    
    /// <summary>
    /// Orders ascending by level, which GetCurrentMaxLevSkillByGrounpId relies on when it takes the
    /// last element.
    /// </summary>
    int CompareByLevl(ConfigDragonSkillMainInfo a, ConfigDragonSkillMainInfo b)
    {
        return a.level.CompareTo(b.level);
    }
    
    /// <summary>
    /// Only the two parsed tables are dropped; DragonSkills and the group table keep their rows.
    /// </summary>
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
