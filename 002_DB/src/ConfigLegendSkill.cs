/*
 * Holds legend skills, one row per skill level, parsed by ConfigParse into lookups by string id
 * and internal id. Benefits and OppBenefits are custom columns that share ParseDict, which BuildDB
 * registers under the "ParseBenfits" key before parsing. GetNextLevel finds a skill's following
 * level by rebuilding its id with the level number replaced, so skill ids are expected to end in
 * an underscore and their level. Display texts are looked up through I2 localization from the key
 * columns on each access.
 */
using System.Collections;
using System.Collections.Generic;

[Config(Name = "legend_skills")]
public class LegendSkillInfo {
    const string IMAGE_FOLDER = "Texture/LegendSkill/Icon/";
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public string type;
    [Config(Name = "trigger")]
    public int trigger;
    [Config(Name = "general_level")]
    public int generalLevel;
    [Config(Name = "power")]
    public int power;
    [Config(Name = "value")]
    public float value;
    [Config(Name = "Costs", CustomParse = true, CustomType = typeof(Costs))]
    public Costs cost;
    [Config(Name = "skill_points")]
    public int skillPoints;
    [Config(Name = "image")]
    public string image;

    [Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
    public Requirements require;
    [Config(Name = "loc_id")]
    public string Loc_ID_Key;
    [Config(Name = "loc_description")]
    public string Loc_DESC_Key;
    [Config(Name = "loc_ effect")]
    public string Loc_EFFECT_Key;
    [Config(Name = "display_id")]
    public int Display_Effect_InternalID;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "performance")]
    public int Performance;
    [Config(Name = "Benefits", CustomParse = true, ParseFuncKey = "ParseBenfits")]
    public Dictionary<int, float> Benefits = null;
    
    [Config(Name = "OppBenefits", CustomParse = true, ParseFuncKey = "ParseBenfits")]
    public Dictionary<int, float> OppBenefits = null;

    public string Skill_Desc;

    /// <summary>
    /// IMAGE_FOLDER already ends with a slash, so the file name is appended directly.
    /// </summary>
    public string Image {
        get
        {
            return string.Format("{0}{1}", IMAGE_FOLDER, image);
        }
    }

    public string Loc_Desc {
        get
        {
            return I2.Loc.ScriptLocalization.Get(Loc_DESC_Key);
        }

    }

    public string Loc_Effect {
        get
        {
            return I2.Loc.ScriptLocalization.Get(Loc_EFFECT_Key);
        }

    }

    public string Loc_Name {
        get
        {
            return I2.Loc.ScriptLocalization.Get(Loc_ID_Key);
        }

    }
}
public class ConfigLegendSkill {
	private Dictionary<string, LegendSkillInfo> datas;
    private Dictionary<int, LegendSkillInfo> dicByUniqueId;
	
	ConfigParse parse = new ConfigParse();
	
    /// <summary>
    /// Turns a raw hashtable into a map of benefit id to value. An entry is skipped when its key
    /// does not parse as an int or its value does not parse as a float, and null input gives an
    /// empty map. Keys that parse to the same number make Add throw.
    /// </summary>
    public object ParseDict(object rs) {
        Hashtable h = rs as Hashtable;
        Dictionary<int, float> dict = new Dictionary<int, float>();
        if (h == null)
            return dict;

        IEnumerator it = h.Keys.GetEnumerator();
        while (it.MoveNext()) {
            string key = it.Current.ToString();

            int keyId = -1;
            bool ret = int.TryParse(key, out keyId);
            if (ret) {
                key = h[it.Current].ToString();
                float value;
                ret = float.TryParse(key, out value);
                if (ret) {

                    dict.Add(keyId, value);

                }
            }
        }

        return dict;
    }

	public void BuildDB(object res) {
        parse.AddParseFunc("ParseBenfits", ParseDict);
        parse.Parse<LegendSkillInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	/// <summary>
	/// Keeps the id up to and including its last underscore and appends the current Level plus one,
	/// so "fire_2" with Level 2 leads to "fire_3". That id is returned only if it exists; otherwise
	/// the result is null. An unknown id throws KeyNotFoundException, and an id without an
	/// underscore keeps no prefix, so the lookup is for the bare number.
	/// </summary>
	public LegendSkillInfo GetNextLevel( string id, string type ){
		LegendSkillInfo curInfo = datas[id];
		int index = id.LastIndexOf('_');
        string end = id.Substring(0,index+1);
        string next_info_id = end + (curInfo.Level +1);
        if (datas.ContainsKey(next_info_id))
            return datas[next_info_id];
		return null;
	}
	
	public void Clear() {
		if (datas != null) {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null) {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
	}

	/// <summary>
	/// Returns null for unknown ids or after Clear. The string overload needs datas to have been
	/// filled by BuildDB.
	/// </summary>
	public LegendSkillInfo GetSkillInfo(int internalId) {
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
			
		return null;
	}

 	public LegendSkillInfo GetSkillInfo(string id) {
		if (datas.ContainsKey(id))
			return datas[id];
			
		return null;
	}
}
