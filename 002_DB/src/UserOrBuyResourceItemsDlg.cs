/*
 * Dialog that lists resource items for the tab chosen on a button bar: food, wood, ore or silver.
 * CreateData collects the player's items of that type in Priority order, then shop offers of that
 * type, with owned ones first. UpdateUI rebuilds pooled renderers from both lists. The list is
 * rebuilt on tab change and whenever item data is created or removed. Init subscribes once per
 * opening, and OnClose releases renderers and handlers.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;
using DB;

public class UserOrBuyResourceItemsDlg : Dialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public int selectedIndex = 0;
	}

	public UIButtonBar bar;
	public UIScrollView scroll;
	public GameObject itemRoot;
	public UIGrid grid;
	public UILabel gold;

	public ShortCutItemRenderer itemPrefab;
	GameObjectPool pools = new GameObjectPool();

	/// <summary>
	/// Indexed by the bar's SelectedIndex, so tab order must match. Any index past 3 throws.
	/// </summary>
	ItemBag.ItemType[] SHOPITEM_TYPE = new ItemBag.ItemType[] { ItemBag.ItemType.food,ItemBag.ItemType.wood,ItemBag.ItemType.ore,ItemBag.ItemType.silver };

	List<ShortCutItemRenderer> lists = new List<ShortCutItemRenderer>();

	#region List
	List<ShopStaticInfo> datas = new List<ShopStaticInfo>();
	List<int> items = new List<int>();
	#endregion

	bool init = false;
	public int SelectedIndex
	{
		get
		{
			return bar.SelectedIndex;
		}
		set
		{
			bar.SelectedIndex = value;
		}
	}


	/// <summary>
	/// Init runs first, so the pool and handlers exist before a tab is selected.
	/// </summary>
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		Init();
		var param = orgParam as Parameter;
		SelectedIndex = param.selectedIndex;
	}

	/// <summary>
	/// Renderers go back to the pool before the pool itself is cleared. RemoveEventHandler also
	/// resets init, so the next open re-initializes everything.
	/// </summary>
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();
		pools.Clear();
		RemoveEventHandler();
	}

	void Init()
	{
		if (!init)
		{
			init = true;
			pools.Initialize(itemPrefab.gameObject,itemRoot);
			AddEventHandler();
		}
	}

	void OnButtonBarSelected(int index)
	{
		UpdateUI();
	}

	void AddEventHandler()
	{
		DBManager.inst.DB_Item.onDataCreated += OnDataChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved += OnDataChangeHandler;
		bar.OnSelectedHandler += OnButtonBarSelected;
	}

	/// <summary>
	/// Each renderer is disposed before its GameObject is returned to the pool.
	/// </summary>
	void Clear()
	{
		for (int i = 0; i < lists.Count; i++)
		{
			lists[i].Dispose();
			pools.Release(lists[i].gameObject);
		}
		lists.Clear();
	}

	void RemoveEventHandler()
	{
		init = false;
		DBManager.inst.DB_Item.onDataCreated -= OnDataChangeHandler;
		DBManager.inst.DB_Item.onDataRemoved -= OnDataChangeHandler;
		bar.OnSelectedHandler -= OnButtonBarSelected;
	}

	void OnDataChangeHandler(int id)
	{
		UpdateUI();
	}

	/// <summary>
	/// Owned items are added before shop entries. The scroll view stays hidden during the rebuild
	/// and is shown and reset after 0.001 s.
	/// </summary>
	void UpdateUI()
	{
		gold.text = PlayerData.inst.hostPlayer.Currency.ToString();
		Clear();

		CreateData();
		scroll.gameObject.SetActive(false);

		for (int i = 0; i < items.Count; i++)
		{
			var item = GetItem();
			item.SetItemData(items[i]);
		}

		for (int i = 0; i < datas.Count; i++)
		{
			var item = GetItem();
			item.SetShopItemData(datas[i].internalId);
		}

		grid.repositionNow = true;
		grid.Reposition();
		Utils.ExecuteInSecs(0.001f, ()=> {
			scroll.gameObject.SetActive(true);
			scroll.ResetPosition();
		});
	}

	ShortCutItemRenderer GetItem()
	{
		GameObject itemGo = pools.AddChild(grid.gameObject);
		ShortCutItemRenderer item = itemGo.GetComponent<ShortCutItemRenderer>();
		NGUITools.SetActive(itemGo, true);
		lists.Add(item);
		return item;
	}

	/// <summary>
	/// Negative indices map through their absolute value. Indices beyond datas leave the renderer
	/// unchanged.
	/// </summary>
	void InitGameObject(GameObject go, int wrapIndex, int realIndex) {
		ShortCutItemRenderer sp = go.GetComponent<ShortCutItemRenderer>();
		
		realIndex = Mathf.Abs(realIndex);
		if (realIndex < datas.Count)
		{
			sp.SetShopItemData(datas[realIndex].internalId);
		}
	}

	void CreateData()
	{
		datas.Clear();
		string s = "resources";
      	// This is the tab's resource type. Shop entries are always read from the "resources"
      	// category.
      	var type = SHOPITEM_TYPE[SelectedIndex];
        var list = ItemBag.Instance.GetCurrentSaleShopItems("shop", s);
		var have_items = new List<ShopStaticInfo>();
		var not_have_item = new List<ShopStaticInfo>();
		var item_list = new List<ItemStaticInfo>();

		var enumerator = DBManager.inst.DB_Item.Datas.Values.GetEnumerator();

		while(enumerator.MoveNext())
		{
			ItemStaticInfo tmp = ConfigManager.inst.DB_Items.GetItem(enumerator.Current.internalId);
			if(tmp.Type == type)
			{
				item_list.Add(tmp);
			}
		}

		item_list.Sort(CompareItem);

		items.Clear();
		for(int i=0;i<item_list.Count;i++)
		{
			items.Add(item_list[i].internalId);
		}

		var list_enumerator = list.GetEnumerator();
		while(list_enumerator.MoveNext())
		{
			if(list_enumerator.Current != null)
			{
				var shop_item = ConfigManager.inst.DB_Items.GetItem(list_enumerator.Current.Item_InternalId);
				// Skips shop entries for items already in the owned list, so no item appears
				// twice.
				if(items.IndexOf(shop_item.internalId) > -1)
					continue;
				
				if(shop_item.Type == type)
				{
					var count = ItemBag.Instance.GetItemCount(shop_item.internalId);
					if(count > 0)
					{
						have_items.Add(list_enumerator.Current);
					}
					else
					{
						not_have_item.Add(list_enumerator.Current);
					}
				}
			}
		}

        // Within each group, entries are sorted by ascending Priority.
        have_items.Sort(CompareShopItem);
        not_have_item.Sort(CompareShopItem);
		for(int i=0; i<have_items.Count; i++)
		{
			datas.Add(have_items[i]);		
		}
		for(int i=0; i<not_have_item.Count; i++)
		{
			datas.Add(not_have_item[i]);		
		}
		
	}

	public void OnAddGoldHandler()
	{
		Utils.ShowIAPStore();
	} 

	int CompareItem(ItemStaticInfo a, ItemStaticInfo b)
	{
		return a.Priority.CompareTo(b.Priority);
	}

	int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
	{
		return a.Priority.CompareTo(b.Priority);
	}
}
