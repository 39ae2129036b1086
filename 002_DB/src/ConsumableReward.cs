/// <summary>
/// An item given as a quest reward, keyed by the item's internal id: its icon texture and name
/// come from the item table.
/// </summary>
public class ConsumableReward : QuestReward
{
	private int _itemId;

	public ConsumableReward(int itemId, long count)
		: base(itemId.ToString(), count)
	{
		_itemId = itemId;
	}

	/// <summary>
	/// The item's texture path; empty for an item the table does not hold.
	/// </summary>
	public override string GetRewardIconName()
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_itemId);
		return info != null ? info.ImagePath : string.Empty;
	}

	/// <summary>
	/// The item's name term; the id itself for an item the table does not hold.
	/// </summary>
	public override string GetRewardTypeName()
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_itemId);
		return info != null ? info.Loc_Name_Id : Key;
	}
}
