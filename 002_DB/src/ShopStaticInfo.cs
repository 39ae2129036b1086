/// <summary>
/// One row of the gold shop: the item it sells and its price in gold. Discount_In_Limit_Time is the
/// price while a timed sale runs, up to Limit_Discount_End_Time (server seconds); 0 means no sale.
/// </summary>
[Config(Name = "shop")]
public class ShopStaticInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "item_id")]
	public int Item_InternalId;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "price")]
	public int Price;

	[Config(Name = "priority")]
	public int Priority;

	[Config(Name = "discount_in_limit_time")]
	public int Discount_In_Limit_Time;

	[Config(Name = "limit_discount_end_time")]
	public int Limit_Discount_End_Time;
}
