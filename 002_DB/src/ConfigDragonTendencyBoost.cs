/*
 * Loads tendency boost rows keyed by string id and maps each DragonData.Tendency value to the
 * fixed row id used to fetch its row. BuildDB must run before GetData or Get, both of which read
 * the string-keyed table and return null for an id with no row.
 */
using System.Collections;
using System.Collections.Generic;
using DB;

public class ConfigDragonTendencyBoostInfo
{
	public int internalId;
	
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "light_boost")]
	public string light_boost;
	[Config(Name = "dark_boost")]
	public string dark_boost;
	[Config(Name = "localization")]
	public string localization;
	[Config(Name = "skill_description")]
	public string skill_description;
	[Config(Name = "icon")]
	public string icon;
	[Config(Name = "display_value")]
	public float display_value;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits Benefits;

    /// <summary>
    /// Appends the icon column to the fixed "Texture/Dragon/IndividualizedSkill/" folder.
    /// </summary>
    public string IconPath
    {
        get
        {
	        return "Texture/Dragon/IndividualizedSkill/" + icon;
        }
    }
}

public class ConfigDragonTendencyBoost
{
	Dictionary<string, ConfigDragonTendencyBoostInfo> datas;
	Dictionary<int, ConfigDragonTendencyBoostInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();

	/// <summary>
	/// BuildDB adds every parsed row here; Clear does not empty it.
	/// </summary>
	private List<ConfigDragonTendencyBoostInfo> dragonTendencyBoosts = new List<ConfigDragonTendencyBoostInfo>();
	
	public ConfigDragonTendencyBoost()
	{
	}

	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonTendencyBoostInfo,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
		foreach (var kvp in datas)
		{
			dragonTendencyBoosts.Add(kvp.Value);
		}
	}

	/// <summary>
	/// Converts the tendency to its row id, then looks it up; the result is null when no row has
	/// that id.
	/// </summary>
	public ConfigDragonTendencyBoostInfo GetData(DragonData.Tendency tendence)
	{
        ConfigDragonTendencyBoostInfo cfg = null;
		datas.TryGetValue(GetTendencySkillID(tendence), out cfg);
        return cfg;
    }

	/// <summary>
	/// Pure and shine map to the light rows 1 and 2, swift and ferocious to the dark rows 1 and 2,
	/// and normal to "normal"; any other value yields string.Empty.
	/// </summary>
	public string GetTendencySkillID(DragonData.Tendency tendence)
	{
		switch (tendence)
		{
		case DragonData.Tendency.pure:
			return "light_1";
		case DragonData.Tendency.shine:
			return "light_2";
		case DragonData.Tendency.normal:
			return "normal";
		case DragonData.Tendency.swift:
			return "dark_1";
		case DragonData.Tendency.ferocious:
			return "dark_2";
		default:
			return string.Empty;
		}
	}

	public ConfigDragonTendencyBoostInfo Get(string id)
	{
		ConfigDragonTendencyBoostInfo cfg = null;
		datas.TryGetValue(id, out cfg);
		return cfg;
	}

	/// <summary>
	/// Only the parsed tables are dropped; the boost list keeps its rows.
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
