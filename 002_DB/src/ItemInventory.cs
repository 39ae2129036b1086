using DB;

/// <summary>
/// The player's inventory of items on the server. SendAddInventory asks the server, through its
/// debug commands, for one more item of a hero equipment row; the item arrives with the server's
/// inventory data (DBManager's DB_Inventory), as any other.
/// </summary>
public class ItemInventory
{
	private static ItemInventory _instance;

	public static ItemInventory Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ItemInventory();
			}
			return _instance;
		}
	}

	public void SendAddInventory(Hero_EquipmentData data)
	{
		RequestManager.inst.SendLoader("Debug:addInventory", Utils.Hash(
			"uid", PlayerData.inst.uid,
			InventoryItemData.Params.INVENTORY_ITEM_INTERNAL_ID, data.internalId));
	}
}
