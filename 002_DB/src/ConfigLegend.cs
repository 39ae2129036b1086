/*
 * Holds legend definitions, parsed by ConfigParse into lookups by string id and internal id, plus
 * a list copy of all rows. The Legends property sorts that list on first access, by the level of
 * the first required building and then by priority. Name, description, card image and portrait
 * paths are built from ID on each access.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Config(Name = "legends")]
public class LegendInfo
{
    private const string IMAGE_FOLDER_PATH  = "Texture/Legend/Image";
	private const string ICON_FOLDER_PATH  = "Texture/Legend/Icon";
	
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "priority")]
	public int priority;
	[Config(Name = "power")]
	public int power;
	[Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
	public Requirements require;
    [Config(Name = "Costs", CustomParse = true, CustomType = typeof(Costs))]
    public Costs cost;
	[Config(Name = "gold")]
	public int gold;
	[Config(Name = "Skills", IsArrayList = true, NeedValueSort = true)]
	public System.Collections.ArrayList Skills;
	
	[Config(Name = "benefits_infantry")]
	public int Infantry;
	[Config(Name = "benefits_ranged")]
	public int Ranged;
	[Config(Name = "benefits_cavalry")]
	public int Cavalry;
	[Config(Name = "benefits_siege")]
	public int Siege;

    public string Loc_Name {
        get {
            string get_key = string.Format("{0}_name", ID);
            return I2.Loc.ScriptLocalization.Get(get_key);
        }
    }

    public string Loc_Desc {
        get {
            string get_key = string.Format("{0}_description", ID);
            return I2.Loc.ScriptLocalization.Get(get_key);
        }
    }

    /// <summary>
    /// For ID "x", the card image is "Texture/Legend/Image/card_x" and the icon is
    /// "Texture/Legend/Icon/portrait_x".
    /// </summary>
    public string Image
    {
        get { return string.Format("{0}/{1}{2}", IMAGE_FOLDER_PATH,"card_", ID ); }
    }
	
	public string Icon
	{
        get { return string.Format ("{0}/{1}{2}", ICON_FOLDER_PATH, "portrait_", ID); }	
	}
}

public class ConfigLegend
{
	private Dictionary<string, LegendInfo> datas;
    private Dictionary<int, LegendInfo> dicByUniqueId;
	
	List<LegendInfo> legends = new List<LegendInfo>();
	bool isinited = false;
	/// <summary>
	/// Sorting is deferred to first access and happens once per build; Clear resets it so legends
	/// added by a later BuildDB are sorted again.
	/// </summary>
	public List<LegendInfo> Legends{
		get{ 
			if( !isinited )
			{
				isinited = true;
				Init();
			}
			return legends;
		}
	}
	
	void Init()
	{
		// Sorts ascending by the value of the first RequireBuildings entry, with ties broken by
		// ascending priority. For example, a legend whose first requirement value is 3 comes
		// before one with 5, and two legends with value 3 are ordered by priority. Every legend
		// needs at least one required building for the read at index 0.
		legends.Sort( delegate(LegendInfo l1, LegendInfo l2) {
			int order1 = l1.require.RequireBuildings()[0].value;
			int order2 = l2.require.RequireBuildings()[0].value;
			if( order1  == order2 )
			{
				if(l1.priority>l2.priority)
					return 1;
				 if(l1.priority<l2.priority)
				 	return -1;
				return 0;
			}
			
			if(order1>order2)
					return 1;
			return -1;
		});
	}
	
	ConfigParse parse = new ConfigParse();
	public void BuildDB(object res) {
        parse.Parse<LegendInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
		// BuildDB appends to legends without clearing it; Clear empties it before a rebuild.
		foreach( KeyValuePair<string, LegendInfo> pair in datas)
		{		
			legends.Add(pair.Value);
		}
	}
	
	public void Clear() {
		legends.Clear();
		isinited = false;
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
	/// Returns null for an unknown id or after Clear. The string overload reads datas directly, so
	/// it needs BuildDB to have run.
	/// </summary>
	public LegendInfo GetLegendInfo(int internalId) {
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
			
		return null;
	}

	public LegendInfo GetLegendInfo(string id) {
		if (datas.ContainsKey(id))
			return datas[id];
			
		return null;
	}
}
