/*
 * Holds the item table. ItemStaticInfo is one row, filled by ConfigParse from the columns named in
 * its Config attributes, and ConfigItem owns the parsed rows. ConfigItem.BuildDB parses the
 * hashtable into a lookup by string id and a lookup by internal id, then groups every row by its
 * ItemType. The getters and Contains read those dictionaries, so BuildDB must run first. Localized
 * texts and the icon path are built from ID and Image on each access rather than stored.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Server;
using System.Collections;
	
[Config(Name = "items")]
public class ItemStaticInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public ItemBag.ItemType Type;

	[Config(Name = "priority")]
	public int Priority;

	[Config(Name = "value")]
	public float Value;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "usable")]
	public int Usable;

	[Config(Name = "buff")]
	public string Buff_Id;
	
	[Config(Name = "loc_toast_id")]
	public string Loc_Toast_Id;

	[Config(Name = "category")]
	public string Category;

	[Config(Name = "usable_level")]
	public int RequireLev;

    [Config(Name = "use_method")]
    public string UseMethod;

    [Config(Name = "para1")]
    public string Param1;

    [Config(Name = "para2")]
    public string Param2;

    [Config(Name = "para3")]
    public string Param3;

    [Config(Name = "max_use_number")]
    public int UseMaxCount;

	/// <summary>
	/// Codes for the usable column: 1 marks an item that can be used and 2 one that can be built.
	/// Any other value, including 0, makes both CanUse and CanBuild false.
	/// </summary>
	private static int NOMRAL = 0;

	private static int USE = 1;
	private static int BUILD = 2;

    #region Get Set
	/// <summary>
	/// Keys are formed by adding a suffix to ID, so an item with ID "apple" looks up "apple_name"
	/// and "apple_description".
	/// </summary>
	public string Loc_Name_Id
	{
		get{ return ID + "_name"; }
	}
	
	public string Loc_Description_Id
	{
		get{ return ID + "_description"; }
	}

    public bool CanUse 
    {
        get
        {
            return Usable == USE;
        }
    }

    public bool CanBuild 
    {
        get
        {
            return Usable == BUILD;
        }
    }
	
    /// <summary>
    /// An Image of "icon_a" gives the path "Texture/ItemIcons/icon_a".
    /// </summary>
    public string ImagePath {
        get { return string.Format ("Texture/ItemIcons/{0}", Image); }
    }
	
	public string LocName {
        get { return I2.Loc.ScriptLocalization.Get(Loc_Name_Id); }
    }
	
	public string LocDescription {
        get { return I2.Loc.ScriptLocalization.Get(Loc_Description_Id); }
    }

    #endregion
}

public class ConfigItem
{
    public Dictionary<string, ItemStaticInfo> datas;
    Dictionary<int, ItemStaticInfo> dicByUniqueId;
	
	Dictionary<ItemBag.ItemType, List<ItemStaticInfo>> dicByItemType;
    ConfigParse parse = new ConfigParse();
	public void BuildDB(object res) {
        parse.Parse<ItemStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
		dicByItemType = new Dictionary<ItemBag.ItemType, List<ItemStaticInfo>> ();
			
		// Each row goes into exactly one list, the one for its Type. The grouping dictionary is
		// created anew on every call, so lists from an earlier build are not extended.
		foreach( ItemStaticInfo itemInfo in dicByUniqueId.Values )
		{
			if( !dicByItemType.ContainsKey( itemInfo.Type ))
				dicByItemType.Add( itemInfo.Type, new List<ItemStaticInfo>() );
			
			dicByItemType[ itemInfo.Type ].Add( itemInfo );
		}
	}
	
	/// <summary>
	/// Indexes the dictionary directly, so asking for a type with no loaded items throws
	/// KeyNotFoundException instead of returning null or an empty list.
	/// </summary>
	public List<ItemStaticInfo> GetItemListByType( ItemBag.ItemType type )
	{
		return dicByItemType[type];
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
	
    public bool Contains(int internalId) {
           return dicByUniqueId.ContainsKey(internalId);
    }
    public bool Contains(string id) {
            return datas.ContainsKey(id);
    }

    /// <summary>
    /// Returns null both for an unknown id and after Clear has nulled the dictionary. The string
    /// overload below reads datas directly, so it needs BuildDB to have run with no Clear since.
    /// </summary>
    public ItemStaticInfo GetItem(int internalId) {
            if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
                return dicByUniqueId[internalId];

            return null;
    }

    public ItemStaticInfo GetItem(string id) {
           if (datas.ContainsKey(id))
                return datas[id];
			
           return null;
    }
}
