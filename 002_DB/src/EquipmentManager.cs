/*
 * Runs the blacksmith and hero-equipment features and the views of a treasury dialog. A lazily
 * created EquipmentManager singleton sends each forge, collect, combine, enhance, disassemble and
 * equip action as a Hashtable request through MessageHub, and passes the success flag and payload
 * to an optional callback. A tab bar switches among four content panels. The equipment panel lists
 * inventory items, keeps one EquipmentRender selected and shows its details through EquipmentInfo,
 * and rebuilds itself whenever an inventory record changes or an equip, unequip or replace request
 * succeeds. The decompose popup totals what an item returns, queues it on
 * RewardsCollectionAnimator, and plays it only after disassembly succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentManager
{
	/// <summary>
	/// Item IDs of scroll chips the player has already been told about. GetSynAbleScrollChip skips
	/// these, and AddNoticedScrollChipItemID adds to the list without duplicates. The list lives
	/// only in memory on this instance.
	/// </summary>
	private List<int> noticedScrollChipItemID = new List<int>();

	private static EquipmentManager m_Instance = null;

	public EquipmentManager()
	{
	}

	/// <summary>
	/// Created on first access with a plain null check and no lock, and the same instance is
	/// returned after that.
	/// </summary>
	public static EquipmentManager Instance
	{
		get
		{
			if (EquipmentManager.m_Instance == null)
			{
				EquipmentManager.m_Instance = new EquipmentManager();
			}
			return EquipmentManager.m_Instance;
		}
	}

	/// <summary>
	/// Hooking happens in two stages: Init subscribes to the game-mode event, and the item table's
	/// creation event is hooked only when that event fires. Init has to run before OnGameModeReady
	/// is raised, and each extra call adds another handler.
	/// </summary>
	public void Init()
	{
		GameEngine.Instance.OnGameModeReady += this.OnGameModeReady;
	}

	private void OnGameModeReady()
	{
		DB.DBManager.inst.DB_Item.onDataCreated += this.OnItemCreate;
	}

	public void Dispose()
	{
		DB.DBManager.inst.DB_Item.onDataCreated -= this.OnItemCreate;
		GameEngine.Instance.OnGameModeReady -= this.OnGameModeReady;
	}

	/// <summary>
	/// Flags a newly created consumable as new. The int id is widened to long for the lookup, and a
	/// null entry is skipped.
	/// </summary>
	private void OnItemCreate(int item_id)
	{
		DB.ConsumableItemData itemData = DB.DBManager.inst.DB_Item.Datas[(long)item_id];
		if (itemData != null)
		{
			itemData.isNew = true;
		}
	}

	/// <summary>
	/// Posts the scroll, the instant flag and gold together with the forge's building ID. The forge
	/// must exist, because GetForge() is dereferenced directly here, while HasUnCollectedEquipment
	/// treats its result as possibly null.
	/// </summary>
	public void ForgeEquipment(int scrollID, bool instant, int gold, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("scroll_id", scrollID);
		postData.Add("instant", instant);
		postData.Add("gold", gold);
		postData.Add("building_id", CitadelSystem.inst.GetForge().mBuildingID);
		MessageHub.inst.GetPortByAction("Blacksmith:forge").SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	/// <summary>
	/// Sends the player's uid and the forge building ID. Like ForgeEquipment, it needs an existing
	/// forge.
	/// </summary>
	public void CollectEquipment(Action<bool, object> callBack = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("building_id", CitadelSystem.inst.GetForge().mBuildingID);
		MessageHub.inst.GetPortByAction("Blacksmith:collect").SendRequest(postData, delegate(bool ret, object data)
		{
			if (callBack != null)
			{
				// The caller's callback runs first. The forge chat message is sent only when a
				// callback was passed and the request succeeded, and it expects data to be a
				// Hashtable holding "equip_id".
				callBack(ret, data);
				if (!ret)
				{
					return;
				}
				// equip_id is read through ToString and int.Parse, so the payload may hold it as
				// either a number or a string.
				Hashtable result = data as Hashtable;
				int equipID = int.Parse(result["equip_id"].ToString());
				ConfigEquipmentMainInfo mainInfo = ConfigManager.inst.DB_EquipmentMain.GetData(equipID);
				// The equipment name is tinted with the colour that QULITY_COLOR_MAP gives its
				// quality, the same map that GetColorWithQuality reads.
				string equipmentName = Utils.GetColoredString(mainInfo.LocName, (Color32)EquipmentConst.QULITY_COLOR_MAP[mainInfo.quality]);
				ChatMessageManager.SendForgeSuccessMessage("chat_alliance_forge_equipment_description", equipmentName);
			}
		}, true);
	}

	/// <summary>
	/// Posts chip_id and amount to the combineScroll action. No toast is shown, and the result goes
	/// only to the callback.
	/// </summary>
	public void CombinScroll(int chipID, int amount, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("chip_id", chipID);
		postData.Add("amount", amount);
		MessageHub.inst.GetPortByAction("Blacksmith:combineScroll").SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	public void Enhance(int equipID, int scrollID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("equip_id", equipID);
		postData.Add("scroll_id", scrollID);
		MessageHub.inst.GetPortByAction("Blacksmith:enhance").SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	public void Disassemble(long itemId, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemId);
		MessageHub.inst.GetPortByAction("Blacksmith:disassemble").SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	/// <summary>
	/// On success a toast is shown before the callback runs. On failure only the callback runs.
	/// </summary>
	public void Equip(long itemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemID);
		MessageHub.inst.GetPortByAction("Hero:equip").SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UI.UIManager.inst.ShowBasicToast("toast_equipment_equip_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	public void UnEquip(long itemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemID);
		MessageHub.inst.GetPortByAction("Hero:unequip").SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UI.UIManager.inst.ShowBasicToast("toast_equipment_remove_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	/// <summary>
	/// Takes int item IDs, unlike Equip and UnEquip, so callers that hold long inventory IDs narrow
	/// them first. A success toast comes before the callback.
	/// </summary>
	public void ReplaceEquipment(int oldItemID, int newItemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("old_item_id", oldItemID);
		postData.Add("new_item_id", newItemID);
		MessageHub.inst.GetPortByAction("Hero:replaceEquipment").SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UI.UIManager.inst.ShowBasicToast("toast_equipment_replace_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		}, true);
	}

	/// <summary>
	/// Returns the item ID in the hero's slot for equipType. ConfigBtns treats 0 as an empty slot
	/// and any positive value as an occupied one.
	/// </summary>
	public int GetEquippedItemID(int equipType)
	{
		return PlayerData.inst.heroData.equipments.GetSlotEquipID(equipType);
	}

	public void ConfigQualityLabelWithColor(UILabel label, int quality)
	{
		label.color = this.GetColorWithQuality(quality);
	}

	/// <summary>
	/// Reports free forge queues: 1 when JobManager has no forge job and 0 while one exists, so at
	/// most one queue is counted.
	/// </summary>
	public int GetOwnForgeQueue()
	{
		JobHandle forgeJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
		int freeQueue;
		if (forgeJob == null)
		{
			freeQueue = 1;
		}
		else
		{
			freeQueue = 0;
		}
		return freeQueue;
	}

	/// <summary>
	/// Returns the forge building item's mInBuilding flag. It returns false when no forge exists.
	/// </summary>
	public bool HasUnCollectedEquipment()
	{
		BuildingController forge = CitadelSystem.inst.GetForge();
		if (forge != null)
		{
			return forge.mBuildingItem.mInBuilding;
		}
		return false;
	}

	/// <summary>
	/// A building job ID above 0 counts as constructing. A zero or negative ID, or no forge at all,
	/// gives false.
	/// </summary>
	public bool IsForgeConstructing()
	{
		BuildingController forge = CitadelSystem.inst.GetForge();
		if (forge != null)
		{
			return forge.mBuildingItem.mBuildingJobID > 0L;
		}
		return false;
	}

	private Color GetColorWithQuality(int quality)
	{
		return EquipmentConst.QULITY_COLOR_MAP[quality];
	}

	/// <summary>
	/// Picks one chip to announce. Each scroll chip in the bag is mapped to its config, and the
	/// configs are sorted by quality and then level, both descending. The first chip whose owned
	/// count reaches combineReqValue and that has not been noticed is returned, or null if none
	/// qualifies. Example: A (quality 3, level 2, needs 10, owns 12) and B (quality 4, level 1,
	/// needs 5, owns 4) sort B first; B fails because 5 &lt;= 4 is false, so A is returned.
	/// </summary>
	public ConfigEquipmentScrollChipInfo GetSynAbleScrollChip()
	{
		List<DB.ConsumableItemData> chipItems = ItemBag.Instance.GetConsumableScrollChipItems();
		List<ConfigEquipmentScrollChipInfo> chipInfos = new List<ConfigEquipmentScrollChipInfo>();
		for (int i = 0; i < chipItems.Count; i++)
		{
			ConfigEquipmentScrollChipInfo chipInfo = ConfigManager.inst.DB_EquipmentScrollChip.GetDataByItemID(chipItems[i].internalId);
			chipInfos.Add(chipInfo);
		}
		this.Sort(chipInfos);
		for (int j = 0; j < chipInfos.Count; j++)
		{
			// The count is read again from the bag by the config's itemID, so it is the current
			// total for that item.
			int itemCount = ItemBag.Instance.GetItemCount(chipInfos[j].itemID);
			int requiredCount = chipInfos[j].combineReqValue;
			if (!this.noticedScrollChipItemID.Contains(chipInfos[j].itemID) && requiredCount <= itemCount)
			{
				return chipInfos[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Called once a chip has been shown to the player, so that GetSynAbleScrollChip moves on to
	/// the next one.
	/// </summary>
	public void AddNoticedScrollChipItemID(int itemID)
	{
		if (!this.noticedScrollChipItemID.Contains(itemID))
		{
			this.noticedScrollChipItemID.Add(itemID);
		}
	}

	/// <summary>
	/// Comparing y to x gives descending order. Equal quality falls back to level, with the higher
	/// level first.
	/// </summary>
	private void Sort(List<ConfigEquipmentScrollChipInfo> list)
	{
		list.Sort(delegate(ConfigEquipmentScrollChipInfo x, ConfigEquipmentScrollChipInfo y)
		{
			if (x.quality == y.quality)
			{
				return y.level.CompareTo(x.level);
			}
			return y.quality.CompareTo(x.quality);
		});
	}
}

/// <summary>
/// Panel that lists the player's inventory equipment as EquipmentRender cells and keeps exactly one
/// cell as the current selection.
/// </summary>
public class EquipmentContent : MonoBehaviour
{
	public GameObject template;

	public UIGrid grid;

	public UIScrollView scrollView;

	public EquipmentInfo info;

	public GameObject empty;

	public GameObject btns;

	public UIButton equipBtn;

	public UIButton removeBtn;

	public UIButton replaceBtn;

	/// <summary>
	/// Config ID of the selected equipment. It survives rebuilds so that Init can reselect the same
	/// entry, and it stays 0 until something is first selected.
	/// </summary>
	private int currentSelectInfoID;

	private EquipmentRender current;

	private List<EquipmentRender> contentList;

	/// <summary>
	/// Equipment config IDs of the inventory items, in display order after Sort.
	/// </summary>
	private List<int> infos;

	public EquipmentContent()
	{
	}

	/// <summary>
	/// Rebuilds everything from scratch. It clears the grid, collects each inventory item's config
	/// ID, sorts the IDs, and creates one cell per ID. Then it reselects currentSelectInfoID, or
	/// the first cell if that ID is not found. Inventory events and successful equip actions call
	/// Init again, so every subscription below is removed before it is added to keep only one.
	/// </summary>
	public void Init()
	{
		this.current = null;
		this.ClearGrid();
		this.infos = new List<int>();
		List<DB.InventoryItemData> items = DB.DBManager.inst.DB_Inventory.GetMyItemList();
		for (int i = 0; i < items.Count; i++)
		{
			this.infos.Add(items[i].internalId);
		}
		this.Sort(this.infos);
		this.contentList = new List<EquipmentRender>();
		for (int j = 0; j < this.infos.Count; j++)
		{
			GameObject child = NGUITools.AddChild(this.grid.gameObject, this.template);
			child.SetActive(true);
			EquipmentRender render = child.GetComponent<EquipmentRender>();
			render.OnSelectedHandler = this.OnSelectedHandler;
			this.contentList.Add(render);
			render.FeedData(new EquipmentComponentData(this.infos[j]));
			if (render.componentData.equipmentInfo.internalId == this.currentSelectInfoID)
			{
				this.current = render;
				this.current.Select = true;
			}
		}
		// When cells exist, the detail panel and buttons are shown. When there are none, they are
		// hidden and the empty marker is shown.
		if (this.contentList.Count > 0)
		{
			if (this.current == null)
			{
				this.current = this.contentList[0];
				this.current.Select = true;
				this.currentSelectInfoID = this.current.componentData.equipmentInfo.internalId;
			}
			this.info.Init(this.current.componentData.equipmentInfo.internalId);
			this.info.gameObject.SetActive(true);
			this.btns.SetActive(true);
		}
		else
		{
			this.info.gameObject.SetActive(false);
			this.btns.SetActive(false);
		}
		// repositionNow asks the NGUI grid to lay out the new children on its next update, not
		// immediately.
		this.grid.repositionNow = true;
		this.empty.SetActive(this.contentList.Count == 0);
		if (this.current != null)
		{
			this.ConfigBtns();
		}
		// Each button is cleared before its handler is added, so repeated Init calls leave exactly
		// one click handler per button.
		this.removeBtn.onClick.Clear();
		this.removeBtn.onClick.Add(new EventDelegate(this.OnRemoveBtnClick));
		this.equipBtn.onClick.Clear();
		this.equipBtn.onClick.Add(new EventDelegate(this.OnEquipBtnClick));
		this.replaceBtn.onClick.Clear();
		this.replaceBtn.onClick.Add(new EventDelegate(this.OnReplaceBtnClick));
		DB.DBManager.inst.DB_Inventory.onDataRemoved -= this.OnInventoryChanged;
		DB.DBManager.inst.DB_Inventory.onDataRemoved += this.OnInventoryChanged;
		DB.DBManager.inst.DB_Inventory.onDataChanged -= this.OnInventoryChanged;
		DB.DBManager.inst.DB_Inventory.onDataChanged += this.OnInventoryChanged;
	}

	/// <summary>
	/// Ignores which record changed and rebuilds the whole list, keeping the current selection by
	/// config ID.
	/// </summary>
	private void OnInventoryChanged(long uid, long itemId)
	{
		this.Init();
	}

	public void Dispose()
	{
		DB.DBManager.inst.DB_Inventory.onDataRemoved -= this.OnInventoryChanged;
		DB.DBManager.inst.DB_Inventory.onDataChanged -= this.OnInventoryChanged;
		this.info.Dispose();
	}

	/// <summary>
	/// Passes the selected cell's config info to the popup, so a cell must be selected.
	/// </summary>
	public void OnDecomposeBtnClick()
	{
		UI.UIManager.inst.OpenPopup("Equipment/EquipmentDecomposePopup", new EquipmentDecomposePopup.Parameter
		{
			equipmentMainInfo = this.current.componentData.equipmentInfo
		});
	}

	/// <summary>
	/// Finds the inventory record by the selected config ID and unequips it. The list is rebuilt
	/// only when the request succeeds.
	/// </summary>
	public void OnRemoveBtnClick()
	{
		DB.InventoryItemData itemData = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.current.componentData.equipmentInfo.internalId);
		EquipmentManager.Instance.UnEquip(itemData.itemId, delegate(bool arg1, object arg2)
		{
			if (arg1)
			{
				this.Init();
			}
		});
	}

	public void OnEquipBtnClick()
	{
		DB.InventoryItemData itemData = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.current.componentData.equipmentInfo.internalId);
		EquipmentManager.Instance.Equip(itemData.itemId, delegate(bool arg1, object arg2)
		{
			if (arg1)
			{
				this.Init();
			}
		});
	}

	/// <summary>
	/// The old ID is whatever occupies the slot for the selected item's type. The new item's long
	/// ID is narrowed to int for ReplaceEquipment.
	/// </summary>
	public void OnReplaceBtnClick()
	{
		int equippedItemID = this.GetEquippedItemID(this.current.componentData.equipmentInfo.type);
		DB.InventoryItemData itemData = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.current.componentData.equipmentInfo.internalId);
		EquipmentManager.Instance.ReplaceEquipment(equippedItemID, (int)itemData.itemId, delegate(bool ret, object data)
		{
			if (ret)
			{
				this.Init();
			}
		});
	}

	private int GetEquippedItemID(int equipType)
	{
		return PlayerData.inst.heroData.equipments.GetSlotEquipID(equipType);
	}

	/// <summary>
	/// Acts only when the clicked cell has a different config ID from the current one. It moves the
	/// highlight, remembers the ID for later rebuilds, and refreshes the details and buttons.
	/// </summary>
	private void OnSelectedHandler(EquipmentRender selected)
	{
		if (this.current != null && this.current.componentData.equipmentInfo.internalId != selected.componentData.equipmentInfo.internalId)
		{
			this.currentSelectInfoID = selected.componentData.equipmentInfo.internalId;
			this.current.Select = false;
			this.current = selected;
			this.current.Select = true;
			this.info.Init(this.current.componentData.equipmentInfo.internalId);
			this.ConfigBtns();
		}
	}

	/// <summary>
	/// Shows Remove when the item is equipped. When it is not equipped, Equip shows if the slot ID
	/// is 0 and Replace shows if the slot ID is positive. Example: the item is unequipped and the
	/// slot holds 57, so only Replace shows. Equip and Replace stay visible but disabled while the
	/// hero's level is below heroLevelMin.
	/// </summary>
	private void ConfigBtns()
	{
		DB.InventoryItemData itemData = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.current.componentData.equipmentInfo.internalId);
		this.removeBtn.gameObject.SetActive(itemData.isEquipped);
		this.equipBtn.gameObject.SetActive(this.GetEquippedItemID(this.current.componentData.equipmentInfo.type) == 0 && !itemData.isEquipped);
		this.replaceBtn.gameObject.SetActive(this.GetEquippedItemID(this.current.componentData.equipmentInfo.type) > 0 && !itemData.isEquipped);
		this.equipBtn.isEnabled = this.current.componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.heroData.level;
		this.replaceBtn.isEnabled = this.current.componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.heroData.level;
	}

	private void ClearGrid()
	{
		UIUtils.CleanGrid(this.grid);
	}

	/// <summary>
	/// Orders by type ascending, then quality descending, then required hero level descending, then
	/// tendency ascending. Example: two type-1 items of equal quality needing levels 20 and 30 put
	/// the level-30 item first. Each comparison looks up both configs again.
	/// </summary>
	private void Sort(List<int> list)
	{
		list.Sort(delegate(int x, int y)
		{
			ConfigEquipmentMainInfo left = ConfigManager.inst.DB_EquipmentMain.GetData(x);
			ConfigEquipmentMainInfo right = ConfigManager.inst.DB_EquipmentMain.GetData(y);
			if (left.type == right.type)
			{
				if (left.quality == right.quality)
				{
					if (left.heroLevelMin == right.heroLevelMin)
					{
						return left.tendency.CompareTo(right.tendency);
					}
					return right.heroLevelMin.CompareTo(left.heroLevelMin);
				}
				return right.quality.CompareTo(left.quality);
			}
			return left.type.CompareTo(right.type);
		});
	}
}

/// <summary>
/// Popup that previews what disassembling one equipment item returns and runs the disassembly.
/// </summary>
public class EquipmentDecomposePopup : UI.Popup
{
	public EquipmentComponent equipmentComponent;

	public Icon template;

	public UIGrid grid;

	private ConfigEquipmentMainInfo info;

	private DB.InventoryItemData inventory;

	public EquipmentDecomposePopup()
	{
	}

	/// <summary>
	/// Steel is totalled by taking enhance levels 0 to enhanced-1, passing each level's steelValue
	/// through the crafting steel benefit and rounding each term up on its own, then adding the
	/// scroll's steel adjusted the same way. Example: enhanced 2 with adjusted values 10.2 and
	/// 20.0, plus a scroll at 30.5, gives 11 + 20 + 31 = 62.
	/// </summary>
	private void Init()
	{
		this.equipmentComponent.FeedData(new EquipmentComponentData(this.info.internalId));
		this.inventory = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.info.internalId);
		int enhanced = this.inventory.enhanced;
		int steel = 0;
		for (int i = 0; i < enhanced; i++)
		{
			ConfigEquipmentPropertyInfo propertyInfo = ConfigManager.inst.DB_EquipmentProperty.GetDataByEquipIDAndEnhanceLevel(this.info.internalId, i);
			steel += Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)propertyInfo.steelValue, "calc_crafting_steel_cost"));
		}
		ConfigEquipmentScrollInfo scrollInfo = ConfigManager.inst.DB_EquipmentScroll.GetDataByEquipmentID(this.info.internalId);
		int scrollSteel = Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)scrollInfo.steel, "calc_crafting_steel_cost"));
		steel += scrollSteel;
		GameObject steelIcon = NGUITools.AddChild(this.grid.gameObject, this.template.gameObject);
		steelIcon.SetActive(true);
		steelIcon.GetComponent<Icon>().FeedData(new IconData("Texture/BuildingConstruction/steel_icon", new string[]
		{
			Utils.XLAT("id_uppercase_steel"),
			steel.ToString()
		}));
		// The animator is cleared first, so it holds only this popup's rewards. They are played
		// later, and only if disassembly succeeds.
		RewardsCollectionAnimator.Instance.Clear();
		ResRewardsInfo.Data resData = new ResRewardsInfo.Data();
		resData.count = steel;
		resData.rt = ResRewardsInfo.ResType.Steel;
		RewardsCollectionAnimator.Instance.Ress.Add(resData);
		// Each scroll material gets a display icon and a queued reward. Both use the listed amount
		// with no benefit adjustment, cast to int for the reward.
		List<Materials.MaterialElement> materials = scrollInfo.Materials.GetMaterials();
		for (int j = 0; j < materials.Count; j++)
		{
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(materials[j].internalID);
			GameObject materialIcon = NGUITools.AddChild(this.grid.gameObject, this.template.gameObject);
			materialIcon.SetActive(true);
			materialIcon.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[]
			{
				itemInfo.LocName,
				materials[j].amount.ToString()
			}));
			int materialID = materials[j].internalID;
			int amount = (int)materials[j].amount;
			ItemStaticInfo rewardItem = ConfigManager.inst.DB_Items.GetItem(materialID);
			ItemRewardInfo.Data itemData = new ItemRewardInfo.Data();
			itemData.icon = rewardItem.ImagePath;
			itemData.count = amount;
			RewardsCollectionAnimator.Instance.items.Add(itemData);
		}
		this.grid.Reposition();
	}

	/// <summary>
	/// The parameter must be an EquipmentDecomposePopup.Parameter. info is stored first because
	/// Init reads it.
	/// </summary>
	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		this.info = (orgParam as EquipmentDecomposePopup.Parameter).equipmentMainInfo;
		this.Init();
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
	}

	public void OnCloseBtnClick()
	{
		UI.UIManager.inst.ClosePopup(base.ID, null);
	}

	/// <summary>
	/// On success the queued items play, then the queued resources, and then the popup closes. On
	/// failure the popup stays open and the queue is left as it was.
	/// </summary>
	public void OnDecomposeBtnClick()
	{
		EquipmentManager.Instance.Disassemble(this.inventory.itemId, delegate(bool arg1, object arg2)
		{
			if (arg1)
			{
				RewardsCollectionAnimator.Instance.CollectItems(false);
				RewardsCollectionAnimator.Instance.CollectResource(false);
				this.OnCloseBtnClick();
			}
		});
	}

	public class Parameter : UI.Popup.PopupParameter
	{
		public ConfigEquipmentMainInfo equipmentMainInfo;

		public Parameter()
		{
		}
	}
}

/// <summary>
/// Detail view for one equipment config ID: its icon and its base benefits.
/// </summary>
public class EquipmentInfo : MonoBehaviour
{
	public EquipmentComponent equipComponent;

	public EquipmentBenefits benefitContent;

	public UITable table;

	private ConfigEquipmentMainInfo equipmentInfo;

	private int equipmentID;

	public EquipmentInfo()
	{
	}

	/// <summary>
	/// Draws the equipment and its benefits, then defers the table layout and the scroll reset to
	/// the end of the frame. The table needs a UIScrollView on itself or on a parent.
	/// </summary>
	public void Init(int equipmentID)
	{
		this.equipmentID = equipmentID;
		this.equipmentInfo = ConfigManager.inst.DB_EquipmentMain.GetData(equipmentID);
		this.DrawEquipment();
		this.DrawBenefit();
		Utils.ExecuteAtTheEndOfFrame(delegate
		{
			this.table.Reposition();
			this.table.GetComponentInParent<UIScrollView>().ResetPosition();
		});
	}

	public void Dispose()
	{
		this.equipComponent.Dispose();
		this.benefitContent.Dispose();
	}

	private void DrawEquipment()
	{
		this.equipComponent.FeedData(new EquipmentComponentData(this.equipmentID));
	}

	private void DrawBenefit()
	{
		// Always shows enhance level 0 benefits, whatever the item's enhance level.
		Benefits benefits = ConfigManager.inst.DB_EquipmentProperty.GetDataByEquipIDAndEnhanceLevel(this.equipmentID, 0).benefits;
		this.benefitContent.Init(benefits);
	}
}

public class EquipmentMaterialComponent : ComponentRenderBase
{
	public Action<EquipmentMaterialComponent> OnSelectedHandler;

	public UITexture icon;

	public UILabel amount;

	public UITexture background;

	public GameObject selected;

	public ItemStaticInfo itemInfo;

	public EquipmentMaterialComponent()
	{
	}

	/// <summary>
	/// Data must be an EquipmentMaterialComponentData. The owned count comes from the bag at build
	/// time, the amount label is optional, and the cell starts unselected.
	/// </summary>
	public override void Init()
	{
		EquipmentMaterialComponentData materialData = this.data as EquipmentMaterialComponentData;
		this.itemInfo = materialData.itemInfo;
		BuilderFactory.Instance.Build(this.icon, materialData.itemInfo.ImagePath, null, true);
		int itemCount = ItemBag.Instance.GetItemCount(materialData.itemInfo.ID);
		if (this.amount != null)
		{
			this.amount.text = itemCount.ToString();
		}
		this.Select = false;
	}

	public override void Dispose()
	{
		BuilderFactory.Instance.Release(this.icon);
		BuilderFactory.Instance.Release(this.background);
	}

	/// <summary>
	/// Write-only. It does nothing when no selection marker is assigned.
	/// </summary>
	public bool Select
	{
		set
		{
			if (this.selected != null)
			{
				this.selected.SetActive(value);
			}
		}
	}

	public void OnClick()
	{
		if (this.OnSelectedHandler != null)
		{
			this.OnSelectedHandler(this);
		}
	}
}

public class EquipmentMaterialComponentData : IComponentData
{
	public ItemStaticInfo itemInfo;

	public EquipmentMaterialComponentData(ItemStaticInfo item)
	{
		this.itemInfo = item;
	}
}

/// <summary>
/// Equipment cell with a selected callback and a marker for equipped items.
/// </summary>
public class EquipmentRender : EquipmentComponent
{
	public Action<EquipmentRender> OnSelectedHandler;

	public GameObject equiped;

	public EquipmentRender()
	{
	}

	/// <summary>
	/// Sets componentData from the data it was fed. The equipped marker reflects the inventory
	/// record when the cell is built, so it updates only when the list is rebuilt.
	/// </summary>
	public override void Init()
	{
		this.componentData = this.data as EquipmentComponentData;
		BuilderFactory.Instance.Build(this.icon, this.componentData.itemInfo.ImagePath, null, true);
		BuilderFactory.Instance.Build(this.background, this.componentData.equipmentInfo.QualityImagePath, null, true);
		DB.InventoryItemData itemData = DB.DBManager.inst.DB_Inventory.GetMyItemByInternalID(this.componentData.equipmentInfo.internalId);
		this.equiped.SetActive(itemData.isEquipped);
	}

	public override void Dispose()
	{
		BuilderFactory.Instance.Release(this.icon);
		BuilderFactory.Instance.Release(this.background);
	}

	public void OnClick()
	{
		if (this.OnSelectedHandler != null)
		{
			this.OnSelectedHandler(this);
		}
	}
}

public class EquipmentScrollChipComponent : ComponentRenderBase
{
	public Action<EquipmentScrollChipComponent> OnSelectedHandler;

	public UITexture icon;

	public UILabel amount;

	public UITexture background;

	public GameObject selected;

	public UILabel nameLabel;

	public UILabel lvLabel;

	public GameObject noticeTip;

	public ConfigEquipmentScrollChipInfo chipInfo;

	public EquipmentScrollChipComponetData scrollChipComponentData;

	public EquipmentScrollChipComponent()
	{
	}

	/// <summary>
	/// Data must be an EquipmentScrollChipComponetData. The notice tip uses the same threshold as
	/// GetSynAbleScrollChip: it shows when the owned count is at least combineReqValue, for example
	/// owning 10 with 10 required.
	/// </summary>
	public override void Init()
	{
		this.scrollChipComponentData = this.data as EquipmentScrollChipComponetData;
		this.chipInfo = this.scrollChipComponentData.equipmentScrollChipInfo;
		BuilderFactory.Instance.Build(this.icon, this.scrollChipComponentData.ItemInfo.ImagePath, null, true);
		BuilderFactory.Instance.Build(this.background, this.chipInfo.QualityImagePath, null, true);
		int itemCount = ItemBag.Instance.GetItemCount(this.scrollChipComponentData.ItemInfo.ID);
		if (this.amount != null)
		{
			this.amount.text = itemCount.ToString();
		}
		if (this.nameLabel != null)
		{
			this.nameLabel.text = this.scrollChipComponentData.ItemInfo.LocName;
		}
		this.Select = false;
		if (this.noticeTip != null)
		{
			this.noticeTip.SetActive(itemCount >= this.chipInfo.combineReqValue);
		}
	}

	public override void Dispose()
	{
		BuilderFactory.Instance.Release(this.icon);
		BuilderFactory.Instance.Release(this.background);
	}

	public bool Select
	{
		set
		{
			if (this.selected != null)
			{
				this.selected.SetActive(value);
			}
		}
	}

	public void OnClick()
	{
		if (this.OnSelectedHandler != null)
		{
			this.OnSelectedHandler(this);
		}
	}
}

public class EquipmentScrollChipComponetData : IComponentData
{
	public ConfigEquipmentScrollChipInfo equipmentScrollChipInfo;

	public ItemStaticInfo ItemInfo;

	/// <summary>
	/// Resolves the item info once, when the data object is constructed.
	/// </summary>
	public EquipmentScrollChipComponetData(ConfigEquipmentScrollChipInfo equipmentScrollChipInfo)
	{
		this.equipmentScrollChipInfo = equipmentScrollChipInfo;
		this.ItemInfo = ConfigManager.inst.DB_Items.GetItem(equipmentScrollChipInfo.itemID);
	}
}

public class EquipmentTreasuryDlg : UI.Dialog
{
	public EquipmentTreasuryTabBar tabBar;

	public EquipmentContent equipmentContent;

	public ScrollContent scrollContent;

	public ScrollChipContent scrollChipContent;

	public MaterialContent materialContent;

	/// <summary>
	/// Chip config ID handed to the chip tab. It stays 0 until a parameter arrives, and a new
	/// Parameter supplies -1.
	/// </summary>
	private int selcetedChipInfoID;

	public EquipmentTreasuryDlg()
	{
	}

	/// <summary>
	/// Selects tab 0 and builds it with a direct call. The tab-change handler is attached only
	/// afterwards.
	/// </summary>
	public void Init()
	{
		this.tabBar.SelectedIndex = 0;
		this.HandleTabSelected(0);
		this.AddEventHandler();
	}

	public void Dispose()
	{
		this.RemoveEventHandler();
		this.equipmentContent.Dispose();
		this.scrollContent.Dispose();
		this.scrollChipContent.Dispose();
		this.materialContent.Dispose();
	}

	/// <summary>
	/// Hides and disposes all four panels before showing and initialising the chosen one: 0 is
	/// chips, 1 scrolls, 2 equipment, 3 materials. Any other index leaves every panel hidden.
	/// </summary>
	private void HandleTabSelected(int index)
	{
		this.equipmentContent.gameObject.SetActive(false);
		this.scrollContent.gameObject.SetActive(false);
		this.scrollChipContent.gameObject.SetActive(false);
		this.materialContent.gameObject.SetActive(false);
		this.equipmentContent.Dispose();
		this.scrollContent.Dispose();
		this.scrollChipContent.Dispose();
		this.materialContent.Dispose();
		switch (index)
		{
		case 0:
			this.scrollChipContent.gameObject.SetActive(true);
			this.scrollChipContent.Init(this.selcetedChipInfoID);
			break;
		case 1:
			this.scrollContent.gameObject.SetActive(true);
			this.scrollContent.Init();
			break;
		case 2:
			this.equipmentContent.gameObject.SetActive(true);
			this.equipmentContent.Init();
			break;
		case 3:
			this.materialContent.gameObject.SetActive(true);
			this.materialContent.Init();
			break;
		}
	}

	private void AddEventHandler()
	{
		this.tabBar.OnSelectedHandler = this.HandleTabSelected;
		DB.DBManager.inst.DB_Item.onDataChanged += this.OnConsumableCountChanged;
	}

	private void RemoveEventHandler()
	{
		this.tabBar.OnSelectedHandler = null;
		DB.DBManager.inst.DB_Item.onDataChanged -= this.OnConsumableCountChanged;
	}

	private void OnConsumableCountChanged(int itemId)
	{
	}

	/// <summary>
	/// Without a parameter, the previously stored chip selection is kept.
	/// </summary>
	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		if (orgParam != null)
		{
			this.selcetedChipInfoID = (orgParam as EquipmentTreasuryDlg.Parameter).selcetedChipInfoID;
		}
		this.Init();
	}

	/// <summary>
	/// Unhooks the handlers and disposes every panel before the base hide runs.
	/// </summary>
	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		this.Dispose();
		base.OnHide(orgParam);
	}

	/// <summary>
	/// Selects tab 1 on the bar, then calls scrollContent.ViewScroll after a 0.1-second delay
	/// rather than immediately.
	/// </summary>
	public void ViewScroll(int targetSelectInfoID)
	{
		this.tabBar.SelectedIndex = 1;
		Utils.ExecuteInSecs(0.1f, delegate
		{
			this.scrollContent.ViewScroll(targetSelectInfoID);
		});
	}

	public class Parameter : UI.Dialog.DialogParameter
	{
		/// <summary>
		/// -1 is the default when a caller does not set a chip.
		/// </summary>
		public int selcetedChipInfoID = -1;

		public Parameter()
		{
		}
	}
}

/// <summary>
/// Passes the button bar's selection on to OnSelectedHandler, and listens to the bar only while
/// enabled.
/// </summary>
public class EquipmentTreasuryTabBar : MonoBehaviour
{
	public Action<int> OnSelectedHandler;

	public UIButtonBar bar;

	public EquipmentTreasuryTabBar()
	{
	}

	private void OnEnable()
	{
		this.bar.OnSelectedHandler += this.ButtonBarClickHandler;
	}

	private void OnDisable()
	{
		this.bar.OnSelectedHandler -= this.ButtonBarClickHandler;
	}

	private void ButtonBarClickHandler(int index)
	{
		if (this.OnSelectedHandler != null)
		{
			this.OnSelectedHandler(index);
		}
	}

	/// <summary>
	/// Reads and writes the bar's index directly.
	/// </summary>
	public int SelectedIndex
	{
		get
		{
			return this.bar.SelectedIndex;
		}
		set
		{
			this.bar.SelectedIndex = value;
		}
	}
}
