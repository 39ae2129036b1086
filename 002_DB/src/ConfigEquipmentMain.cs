/*
 * Describes equipment rows and derives their display paths; the image and localized name come from
 * the item config row named by itemID. ConfigEquipmentMain parses the table and serves rows by
 * internal id, so the item config must also be loaded before these properties are read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigEquipmentMainInfo
{
	public const string ICON_PATH_PREFIX = "Texture/ItemIcons/";
	public const string FRAME_PATH_PREFIX = "Texture/Equipment/frame_equipment_";
	public const string CATEGORY_PATH_PREFIX = "Texture/Equipment/icon_equipment_";

    public int internalId;

	[Config(Name = "id")]
	public string ID;
	[Config(Name = "item_id")]
	public int itemID;
	[Config(Name = "type")]
	public int type;
	[Config(Name = "quality")]
	public int quality;
	[Config(Name = "hero_level_min")]
	public int heroLevelMin;
	[Config(Name = "tendency")]
	public int tendency;
	[Config(Name = "name")]
	public string name;
	[Config(Name = "image")]
	public string image;

	/// <summary>
	/// Taken from the item row for itemID, not from this row's image column.
	/// </summary>
	public string ImagePath
	{
		get
		{
			ItemStaticInfo itemData = ConfigManager.inst.DB_Items.GetItem(itemID);
			return itemData.ImagePath;
		}
	}

	/// <summary>
	/// Quality 3 gives "Texture/Equipment/frame_equipment_3".
	/// </summary>
	public string QualityImagePath
	{
		get
		{
			return FRAME_PATH_PREFIX + quality;
		}
	}

	/// <summary>
	/// Like ImagePath, this reads the item config on every access.
	/// </summary>
	public string LocName
	{
		get
		{
			ItemStaticInfo itemData = ConfigManager.inst.DB_Items.GetItem(itemID);
			return itemData.LocName;
		}
	}
}

public class ConfigEquipmentMain
{	
	private Dictionary<string, ConfigEquipmentMainInfo> datas;
	private Dictionary<int, ConfigEquipmentMainInfo> dicByUniqueId;
    private Dictionary<int, ConfigEquipmentMainInfo> dicByLevel;
	private ConfigParse parse = new ConfigParse();
  	
	public void BuildDB(object res)
	{
		parse.Parse<ConfigEquipmentMainInfo,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

	/// <summary>
	/// Throws KeyNotFoundException for an unknown id rather than returning null.
	/// </summary>
	public ConfigEquipmentMainInfo GetData(int internalID)
	{
        return dicByUniqueId[internalID];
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
