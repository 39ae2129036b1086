using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The player's consumable items and the gold shop. Counts come from the DB's consumable table
/// (DBManager.DB_Item), item rows from ConfigManager.DB_Items, shop rows from ConfigManager.DB_Shop.
/// Using, buying and selling send the server's Item: (and Blacksmith:sellItem) actions; the counts
/// change when the server's answer updates the DB.
/// </summary>
public class ItemBag
{
	/// <summary>The kind of an item, as the items table's "type" column names it.</summary>
	public enum ItemType
	{
		food,
		wood,
		ore,
		silver,
		steel,
		gold,
		speedup,
		buildqueue,
		vip,
		vippoint,
		lordexp,
		energy,
		peaceshield,
		antiscout,
		attack,
		defense,
		gatherspeed,
		marchspeed,
		marchsize,
		upkeepreduction,
		randomteleport,
		allianceteleport,
		player_rename,
		alliance_rename,
		dragonrename,
		dragonexp,
		dragonlight,
		dragondark,
		dragonskillreset,
		megaphone,
		wish_well_gem,
		chest,
		casino,
		equipment,
		city_rename,
		marchrecall,
		teleport,
	}

	/// <summary>Time bought with gold: one gold for each started minute unless a caller gives its own rate.</summary>
	private const int SECONDS_PER_GOLD = 60;

	/// <summary>The shop whose goods ItemBag sells (ShopStaticInfo's table).</summary>
	private const string GOLD_SHOP = "shop";

	private struct Params
	{
		public const string CITY_ID = "city_id";
		public const string ITEM_ID = "item_id";
		public const string SHOP_ID = "shop_id";
		public const string AMOUNT = "amount";
		public const string JOB_ID = "job_id";
		public const string TIME = "time";
		public const string RESOURCES = "resources";
		public const string ITEMS = "items";
	}

	private static ItemBag _instance;

	public static ItemBag Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ItemBag();
			}
			return _instance;
		}
	}

	/// <summary>Raised when an item is added to the bag or its count changes, and when a timed sale starts or ends while a store syncs.</summary>
	public event Action OnNewItemChange;

	private bool m_Syncing;
	private int m_SalesRunning;

	/// <summary>Starts following the consumable table for new items.</summary>
	public void Initialize()
	{
		DBManager.inst.DB_Item.onDataChanged -= OnItemChanged;
		DBManager.inst.DB_Item.onDataChanged += OnItemChanged;
	}

	public void Dispose()
	{
		if (DBManager.inst != null && DBManager.inst.DB_Item != null)
		{
			DBManager.inst.DB_Item.onDataChanged -= OnItemChanged;
		}
		StopSyncTime();
		OnNewItemChange = null;
	}

	private void OnItemChanged(int internalId)
	{
		if (OnNewItemChange != null)
		{
			OnNewItemChange();
		}
	}

	#region counts

	/// <summary>How many of the item (by internal id) the player has; 0 for none or an unknown item.</summary>
	public int GetItemCount(int itemInternalId)
	{
		return DBManager.inst.DB_Item.GetQuantity(itemInternalId);
	}

	/// <summary>How many of the item (by its id in the items table) the player has; 0 for an unknown id.</summary>
	public int GetItemCount(string itemId)
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
		return info == null ? 0 : GetItemCount(info.internalId);
	}

	/// <summary>How many the player has of the item that the shop row sells; 0 for an unknown row.</summary>
	public int GetItemCountByShopID(string shopId)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(shopId);
		return shop == null ? 0 : GetItemCount(shop.Item_InternalId);
	}

	public bool IsNewItem(int itemInternalId)
	{
		ConsumableItemData data = DBManager.inst.DB_Item.Get(itemInternalId);
		return data != null && data.isNew && data.quantity > 0;
	}

	public bool HadNewItems()
	{
		foreach (ConsumableItemData data in DBManager.inst.DB_Item.Datas.Values)
		{
			if (data.isNew && data.quantity > 0)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region lists

	/// <summary>The owned speed-up items.</summary>
	public List<ConsumableItemData> GetSpeedUpItems()
	{
		return GetOwnedItems(data =>
		{
			ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(data.internalId);
			return info != null && info.Type == ItemType.speedup;
		});
	}

	/// <summary>The owned equipment blueprints (items that the scroll table names).</summary>
	public List<ConsumableItemData> GetConsumableScrollItems()
	{
		return GetOwnedItems(data => Names(ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID, data.internalId));
	}

	/// <summary>The owned blueprint fragments (items that the scroll chip table names).</summary>
	public List<ConsumableItemData> GetConsumableScrollChipItems()
	{
		return GetOwnedItems(data => Names(ConfigManager.inst.DB_EquipmentScrollChip.GetDataByItemID, data.internalId));
	}

	/// <summary>The owned forge materials: items of the equipment category that are neither blueprints nor fragments.</summary>
	public List<ConsumableItemData> GetConsumableEquipmentMaterialItems()
	{
		return GetOwnedItems(data =>
		{
			ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(data.internalId);
			return info != null && info.Category == ItemType.equipment.ToString()
				&& !Names(ConfigManager.inst.DB_EquipmentScroll.GetDataByItemID, data.internalId)
				&& !Names(ConfigManager.inst.DB_EquipmentScrollChip.GetDataByItemID, data.internalId);
		});
	}

	/// <summary>Whether an equipment table names the item: their look-ups by item id throw for an item they do not name.</summary>
	private static bool Names<T>(Func<int, T> lookup, int itemId) where T : class
	{
		try
		{
			return lookup(itemId) != null;
		}
		catch (KeyNotFoundException)
		{
			return false;
		}
	}

	private List<ConsumableItemData> GetOwnedItems(Predicate<ConsumableItemData> match)
	{
		List<ConsumableItemData> result = new List<ConsumableItemData>();
		foreach (ConsumableItemData data in DBManager.inst.DB_Item.Datas.Values)
		{
			if (data.quantity > 0 && match(data))
			{
				result.Add(data);
			}
		}
		return result;
	}

	/// <summary>The VIP time items of the items table.</summary>
	public List<ItemStaticInfo> GetVIPItems()
	{
		return new List<ItemStaticInfo>(ConfigManager.inst.DB_Items.GetItemListByType(ItemType.vip));
	}

	/// <summary>The VIP point items of the items table.</summary>
	public List<ItemStaticInfo> GetVIPPointItems()
	{
		return new List<ItemStaticInfo>(ConfigManager.inst.DB_Items.GetItemListByType(ItemType.vippoint));
	}

	/// <summary>The shop rows that sell the item; empty when none does.</summary>
	public List<ShopStaticInfo> GetCurrentSaleShopItemsByItem_InternalId(int itemInternalId)
	{
		List<ShopStaticInfo> result = new List<ShopStaticInfo>();
		foreach (ShopStaticInfo shop in ConfigManager.inst.DB_Shop.GetAllShopData())
		{
			if (shop.Item_InternalId == itemInternalId)
			{
				result.Add(shop);
			}
		}
		return result;
	}

	/// <summary>
	/// The rows of that shop whose item is of that category (the items table's "category");
	/// the gold shop ("shop") is the one shop ItemBag sells from, any other name gives none.
	/// </summary>
	public List<ShopStaticInfo> GetCurrentSaleShopItems(string shopName, string category)
	{
		List<ShopStaticInfo> result = new List<ShopStaticInfo>();
		if (shopName != GOLD_SHOP)
		{
			return result;
		}
		foreach (ShopStaticInfo shop in ConfigManager.inst.DB_Shop.GetAllShopData())
		{
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shop.Item_InternalId);
			if (item != null && item.Category == category)
			{
				result.Add(shop);
			}
		}
		return result;
	}

	#endregion

	#region prices

	/// <summary>
	/// The gold price of a shop row now: its sale price while a timed sale runs
	/// (Discount_In_Limit_Time until Limit_Discount_End_Time), else its price. 0 for an unknown row.
	/// </summary>
	private static int GetCurrentPrice(ShopStaticInfo shop)
	{
		if (shop == null)
		{
			return 0;
		}
		if (shop.Discount_In_Limit_Time != 0 && shop.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp)
		{
			return shop.Discount_In_Limit_Time;
		}
		return shop.Price;
	}

	public int GetShopItemPrice(string shopId)
	{
		return GetCurrentPrice(ConfigManager.inst.DB_Shop.GetShopData(shopId));
	}

	public int GetShopItemPrice(int shopInternalId)
	{
		return GetCurrentPrice(ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId));
	}

	/// <summary>True when the player's gold covers the shop row's price now.</summary>
	public bool CheckCanBuyShopItem(string shopId)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(shopId);
		return shop != null && PlayerGold() >= GetCurrentPrice(shop);
	}

	private static long PlayerGold()
	{
		UserData user = PlayerData.inst.userData;
		return user == null ? 0 : user.currency.gold;
	}

	/// <summary>Gold for a time: one gold for each started SECONDS_PER_GOLD seconds.</summary>
	public static int CalculateCost(int seconds)
	{
		return CalculateCost(seconds, SECONDS_PER_GOLD);
	}

	/// <summary>
	/// Gold for a time at secondsPerGold seconds a gold (SECONDS_PER_GOLD when it is 0 or less),
	/// each started step counting whole; 0 for no time.
	/// </summary>
	public static int CalculateCost(int seconds, int secondsPerGold)
	{
		if (seconds <= 0)
		{
			return 0;
		}
		if (secondsPerGold <= 0)
		{
			secondsPerGold = SECONDS_PER_GOLD;
		}
		return (seconds + secondsPerGold - 1) / secondsPerGold;
	}

	/// <summary>
	/// Gold for what a task needs and the player lacks: "time" (seconds, priced by
	/// CalculateCost(int)), "resources" (a table of ItemType or its name to amount: the missing
	/// amount is bought at the cheapest shop rate for that resource) and "items" (shop internal id
	/// to count: the missing items at their shop price).
	/// </summary>
	public static int CalculateCost(Hashtable require)
	{
		int gold = 0;
		if (require == null)
		{
			return 0;
		}
		if (require.ContainsKey(Params.TIME))
		{
			gold += CalculateCost((int)Math.Ceiling(Convert.ToDouble(require[Params.TIME])));
		}
		foreach (KeyValuePair<string, int> lack in CalculateLackResources(require))
		{
			double rate = ResourceGoldRate(lack.Key);
			gold += (int)Math.Ceiling(lack.Value * rate);
		}
		foreach (KeyValuePair<string, int> lack in CalculateLackItems(require))
		{
			gold += lack.Value * Instance.GetShopItemPrice(int.Parse(lack.Key));
		}
		return gold;
	}

	/// <summary>The missing amount of each resource of "resources", by resource name; resources the player has enough of are left out.</summary>
	public static Dictionary<string, int> CalculateLackResources(Hashtable require)
	{
		Dictionary<string, int> result = new Dictionary<string, int>();
		Hashtable resources = require == null ? null : require[Params.RESOURCES] as Hashtable;
		if (resources == null)
		{
			return result;
		}
		foreach (DictionaryEntry entry in resources)
		{
			string name = entry.Key.ToString();
			long need = (long)Math.Ceiling(Convert.ToDouble(entry.Value));
			long lack = need - PlayerResource(name);
			if (lack > 0)
			{
				result[name] = (int)lack;
			}
		}
		return result;
	}

	/// <summary>
	/// The missing count of each item of "items" (shop internal id to count), by shop internal id;
	/// items the player has enough of, and ids that are no shop row, are left out.
	/// </summary>
	public static Dictionary<string, int> CalculateLackItems(Hashtable require)
	{
		Dictionary<string, int> result = new Dictionary<string, int>();
		Hashtable items = require == null ? null : require[Params.ITEMS] as Hashtable;
		if (items == null)
		{
			return result;
		}
		foreach (DictionaryEntry entry in items)
		{
			int shopInternalId;
			if (entry.Key == null || !int.TryParse(entry.Key.ToString(), out shopInternalId))
			{
				continue;
			}
			ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
			if (shop == null)
			{
				continue;
			}
			int lack = Convert.ToInt32(entry.Value) - Instance.GetItemCount(shop.Item_InternalId);
			if (lack > 0)
			{
				result[entry.Key.ToString()] = lack;
			}
		}
		return result;
	}

	/// <summary>What the player holds of a resource: the city's food, wood, ore and silver, the user's steel.</summary>
	private static long PlayerResource(string name)
	{
		if (name == ItemType.steel.ToString())
		{
			UserData user = PlayerData.inst.userData;
			return user == null ? 0 : user.currency.steel;
		}
		CityData city = PlayerData.inst.playerCityData;
		if (city == null)
		{
			return 0;
		}
		int index = Array.IndexOf(CityResourceInfo.RESOURCE_KEYS, name);
		return index < 0 ? 0 : (long)city.resources.GetCurrentResource((CityResourceInfo.ResourceType)index);
	}

	/// <summary>Gold for one unit of the resource: the lowest price per unit among the shop rows selling that resource's items; 0 when none does.</summary>
	private static double ResourceGoldRate(string name)
	{
		double best = 0;
		foreach (ShopStaticInfo shop in ConfigManager.inst.DB_Shop.GetAllShopData())
		{
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shop.Item_InternalId);
			if (item == null || item.Type.ToString() != name || item.Value <= 0)
			{
				continue;
			}
			double rate = GetCurrentPrice(shop) / (double)item.Value;
			if (best == 0 || rate < best)
			{
				best = rate;
			}
		}
		return best;
	}

	#endregion

	#region rules

	/// <summary>True for items that are used from the bag itself (the items table's usable mode).</summary>
	public static bool CanUseInItemBag(int itemInternalId)
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
		return info != null && info.CanUse;
	}

	/// <summary>False for a dragon item while the player has no dragon; true for every other item.</summary>
	public static bool IsDragonItemUse(int itemInternalId)
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
		if (info == null)
		{
			return false;
		}
		switch (info.Type)
		{
			case ItemType.dragonexp:
			case ItemType.dragonlight:
			case ItemType.dragondark:
			case ItemType.dragonrename:
				return PlayerData.inst.dragonData != null;
			default:
				return true;
		}
	}

	/// <summary>True when the stronghold has reached the item's required level.</summary>
	public bool CheckCanUse(int itemInternalId)
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
		return info != null && CityManager.inst.mStronghold != null && CityManager.inst.mStronghold.mLevel >= info.RequireLev;
	}

	#endregion

	#region actions

	/// <summary>Uses count of the item; extra holds what the item's use needs (a target, a name…).</summary>
	public void UseItem(int itemInternalId, int count, Hashtable extra, Action<bool, object> callback)
	{
		Hashtable postData = PostData(extra);
		postData[Params.ITEM_ID] = itemInternalId;
		postData[Params.AMOUNT] = count;
		MessageHub.inst.GetPortByAction(PortType.ITEM_USE_CONSUMABLE_ITEM).SendRequest(postData, callback, true);
	}

	public void UseItem(int itemInternalId, Hashtable extra, Action<bool, object> callback)
	{
		UseItem(itemInternalId, 1, extra, callback);
	}

	/// <summary>Uses the item named by its id in the items table; an unknown id answers the callback with false.</summary>
	public void UseItem(string itemId, Hashtable extra, Action<bool, object> callback, int count = 1)
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
		if (info == null)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		UseItem(info.internalId, count, extra, callback);
	}

	/// <summary>Uses count of the item that the shop row sells.</summary>
	public void UseItemByShopItemID(string shopId, Hashtable extra, Action<bool, object> callback, int count = 1)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(shopId);
		if (shop == null)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		UseItem(shop.Item_InternalId, count, extra, callback);
	}

	/// <summary>Buys count of the shop row's item for gold and uses them at once.</summary>
	public void BuyAndUseShopItem(string shopId, Hashtable extra, Action<bool, object> callback, int count = 1)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(shopId);
		if (shop == null)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		Hashtable postData = PostData(extra);
		postData[Params.SHOP_ID] = shop.internalId;
		postData[Params.AMOUNT] = count;
		MessageHub.inst.GetPortByAction(PortType.ITEM_BUY_AND_USE_SHOP_ITEM).SendRequest(postData, callback, true);
	}

	public void BuyAndUseShopItem(int shopInternalId, Action<bool, object> callback)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
		BuyAndUseShopItem(shop == null ? null : shop.ID, null, callback, 1);
	}

	/// <summary>Buys count of the shop row's item for gold into the bag; an unknown row answers the callback with false.</summary>
	public void BuyShopItem(int shopInternalId, int count, Action<bool, object> callback)
	{
		ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
		if (shop == null)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		Hashtable postData = PostData(null);
		postData[Params.SHOP_ID] = shop.internalId;
		postData[Params.AMOUNT] = count;
		MessageHub.inst.GetPortByAction(PortType.ITEM_BUY_SHOP_ITEM).SendRequest(postData, callback, true);
	}

	/// <summary>Sells count of the item back to the blacksmith.</summary>
	public void SellItem(int itemInternalId, int count, Action<bool, object> callback)
	{
		Hashtable postData = PostData(null);
		postData[Params.ITEM_ID] = itemInternalId;
		postData[Params.AMOUNT] = count;
		MessageHub.inst.GetPortByAction(PortType.ITEM_SELL_ITEM).SendRequest(postData, callback, true);
	}

	/// <summary>Ends the job with the player's free speed-up time.</summary>
	public void UseFreeSpeedup(long jobId, Action<bool, object> callback = null)
	{
		Hashtable postData = PostData(null);
		postData[Params.JOB_ID] = jobId;
		MessageHub.inst.GetPortByAction(PortType.CITY_FREE_SPEEDUP).SendRequest(postData, callback, true);
	}

	/// <summary>The request's data: the player's city and what the caller adds.</summary>
	private static Hashtable PostData(Hashtable extra)
	{
		Hashtable postData = extra == null ? new Hashtable() : (Hashtable)extra.Clone();
		postData[Params.CITY_ID] = PlayerData.inst.cityId;
		return postData;
	}

	#endregion

	#region sync

	/// <summary>
	/// While a store is open, each second of the server's clock checks whether a timed sale has
	/// started or ended; then OnNewItemChange is raised so that the shown prices follow.
	/// </summary>
	public void StartSyncTime()
	{
		if (!m_Syncing)
		{
			m_Syncing = true;
			m_SalesRunning = CountRunningSales();
			Oscillator.Instance.secondEvent += OnSyncSecond;
		}
	}

	public void StopSyncTime()
	{
		if (m_Syncing)
		{
			m_Syncing = false;
			Oscillator.Instance.secondEvent -= OnSyncSecond;
		}
	}

	private void OnSyncSecond(int serverTime)
	{
		int running = CountRunningSales();
		if (running != m_SalesRunning)
		{
			m_SalesRunning = running;
			if (OnNewItemChange != null)
			{
				OnNewItemChange();
			}
		}
	}

	private static int CountRunningSales()
	{
		int count = 0;
		foreach (ShopStaticInfo shop in ConfigManager.inst.DB_Shop.GetAllShopData())
		{
			if (GetCurrentPrice(shop) != shop.Price)
			{
				count++;
			}
		}
		return count;
	}

	#endregion
}
