using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A slot of the wandering merchant: the item and count sold, the currency, the price before and after its discount and the discount's level.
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

	[Config(Name = "cost_init")]
	public int costInitValue;

	[Config(Name = "cost_current")]
	public int costCurrentValue;

	[Config(Name = "discount_level")]
	public int descountLevel;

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
