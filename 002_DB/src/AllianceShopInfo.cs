using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An alliance store row: the item, the alliance level that stocks it, its price in alliance fund and in honor.
/// </summary>
public class AllianceShopInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "item_id")]
	public int Item_InternalId;

	[Config(Name = "alliance_level")]
	public int AllianceLevel;

	[Config(Name = "fund_price")]
	public int FundPrice;

	[Config(Name = "honor_price")]
	public int HonorPrice;

	[Config(Name = "priority")]
	public int Priority;

	public string Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}

	public int ItemId
	{
		get
		{
			return Item_InternalId;
		}
	}

	/// <summary>
	/// The store row has no text of its own: it shows the description of the item it sells.
	/// </summary>
	public string Description
	{
		get
		{
			return ConfigManager.inst.DB_Items.GetItem(Item_InternalId).LocDescription;
		}
	}

	public string ImageIconPath
	{
		get
		{
			return "Texture/ItemIcons/" + Image;
		}
	}
}
