using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A slot of the wandering merchant: the item and count sold, the currency and price.
/// </summary>
public class NpcStoreInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "item_id")]
	public int itemId;

	[Config(Name = "item_value")]
	public int itemValue;

	[Config(Name = "cost_type")]
	public string costType;

	[Config(Name = "cost")]
	public int cost;

	[Config(Name = "image")]
	public string image;

	[Config(Name = "loc_name_id")]
	public string description;

	public string imagePath
	{
		get
		{
			return "Texture/ItemIcons/" + image;
		}
	}
}
