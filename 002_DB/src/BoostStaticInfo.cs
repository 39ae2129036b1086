using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A boost that an item starts: its menu group, what it raises and whether the store sells it.
/// </summary>
public class BoostStaticInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "item_id")]
	public int Item_InternalId;

	[Config(Name = "category")]
	public BoostCategory Category;

	[Config(Name = "type")]
	public BoostType Type;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "on_sale")]
	public bool OnSale;

	public string Loc_Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}
}
