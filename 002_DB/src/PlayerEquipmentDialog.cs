/*
 * Dialog that lists the player's inventory items of one equipment type, chosen through its
 * Parameter, and shows the selected item's name, level requirement, benefits and action buttons.
 * Each show rebuilds the rows from the inventory, sorts them and selects the first; clicking a row
 * refreshes the detail panel. Equip, unequip and replace requests go to EquipmentManager, and only
 * a successful callback refreshes the panel and the existing rows and re-sorts the grid. Hiding
 * destroys all rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class PlayerEquipmentDialog : Dialog
{
	/// <summary>
	/// Carries which equipment type the dialog lists.
	/// </summary>
	public class Parameter : UI.Dialog.DialogParameter
	{
		public HeroItemType equipmentType;
	}

	#region member fields

	[SerializeField]
	private UILabel m_ItemTypeName;

	[SerializeField]
	private UITexture m_ItemCategory;

	[SerializeField]
	private UIButton m_EquipButton;

	[SerializeField]
	private UIButton m_UnequipButton;

	[SerializeField]
	private UIButton m_ReplaceButton;

	[SerializeField]
	private UIButton m_GotoForgeButton;

	[SerializeField]
	private HeroItemSlot m_ItemSlot;

	[SerializeField]
	private UILabel m_ItemName;

	[SerializeField]
	private UILabel m_ItemDescription;

	[SerializeField]
	private UIScrollView m_BenefitScrollView;

	[SerializeField]
	private UITable m_BenefitTable;

	[SerializeField]
	private GameObject m_BenefitRenderer;

	[SerializeField]
	private UIScrollView m_ItemScrollView;

	[SerializeField]
	private UIGrid m_ItemGrid;

	[SerializeField]
	private GameObject m_ItemRenderer;

	[SerializeField]
	private GameObject m_RightNormal;

	[SerializeField]
	private GameObject m_RightEmpty;

	[SerializeField]
	private GameObject m_LeftNormal;

	[SerializeField]
	private GameObject m_LeftEmpty;

	/// <summary>
	/// Rows keyed by inventory item id; a duplicate id in the inventory list would make Add throw.
	/// </summary>
	private Dictionary<long, HeroItemSlot> m_ItemDict = new Dictionary<long, HeroItemSlot>();
	private List<HeroItemBenefitRenderer> m_BenefitList = new List<HeroItemBenefitRenderer>();
	/// <summary>
	/// Shared with every row through SetData and cleared together with the rows.
	/// </summary>
	private Group m_Group = new Group();
	private Parameter m_Parameter = null;

	#endregion

	#region override methods

	public override void OnOpen(UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		m_Parameter = orgParam as Parameter;
	}

	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// A null parameter keeps the one from OnOpen or from the previous show.
		if (orgParam != null)
		{
			m_Parameter = orgParam as Parameter;
		}

		UpdateUI();
	}

	public override void OnHide(UIParameter orgParam)
	{
		base.OnHide(orgParam);

		ClearItemList();
		ClearBenefitList();
	}

	#endregion

	#region responders

	public void OnGotoForge()
	{
		UIManager.inst.OpenDlg("Equipment/EquipmentForgeDlg");
	}

	#endregion

	#region privale methods

	private void UpdateUI()
	{
		// The forge button works only once some forge building has a level above zero.
		m_GotoForgeButton.isEnabled = CityManager.inst.GetHighestBuildingLevelFor("forge") > 0;

		m_ItemTypeName.text = HeroItemUtils.GetItemTypeName(m_Parameter.equipmentType);
		// The category icon path ends with the numeric value of the equipment type.
		m_ItemCategory.mainTexture = AssetManager.Instance.HandyLoad(
			"Texture/Equipment/icon_equipment_" + (int)m_Parameter.equipmentType) as Texture;

		UpdateItemList();
	}

	private void ClearItemList()
	{
		var iter = m_ItemDict.Values.GetEnumerator();
		while (iter.MoveNext())
		{
			var item = iter.Current;
			// Detached before Destroy because Unity destroys at the end of the frame, and the grid
			// would otherwise still count the old rows when repositioning.
			item.transform.parent = null;
			GameObject.Destroy(item.gameObject);
		}

		m_ItemDict.Clear();
		//删除了装备列表中的item，要重置排序组件
		m_Group.ClearMembers();
	}

	private void UpdateItemList()
	{
		ClearItemList();

		List<InventoryItemData> data = DBManager.inst.DB_Inventory.GetMyItemListByType((int)m_Parameter.equipmentType);

		// Same order the grid uses through CompareItemRenderer, so the row selected first is also
		// shown first.
		data.Sort(CompareItemData);

		for (int i = 0; i < data.Count; ++i)
		{
			var itemData = data[i];
			var itemGo = GameObject.Instantiate<GameObject>(m_ItemRenderer);
			itemGo.SetActive(true);
			itemGo.transform.parent = m_ItemGrid.transform;
			itemGo.transform.localScale = Vector3.one;

			var itemSlot = itemGo.GetComponent<HeroItemSlot>();

			itemSlot.SetData(itemData, m_Group, OnItemSlotClicked);

			// The first sorted item fills the detail panel on every rebuild; with an empty list
			// the panel keeps its last content and the empty views are shown instead.
			if (i == 0)
			{
				OnItemSlotClicked(itemData);
				itemSlot.Selected();
			}

			m_ItemDict.Add(itemData.itemId, itemSlot);
		}

		m_RightNormal.SetActive(m_ItemDict.Count > 0);
		m_RightEmpty.SetActive(m_ItemDict.Count <= 0);

		m_LeftNormal.SetActive(m_ItemDict.Count > 0);
		m_LeftEmpty.SetActive(m_ItemDict.Count <= 0);

		RepositonItemGrid();
		m_ItemScrollView.ResetPosition();
	}

	private void RepositonItemGrid()
	{
		m_ItemGrid.sorting = UIGrid.Sorting.Custom;
		m_ItemGrid.onCustomSort = CompareItemRenderer;
		m_ItemGrid.Reposition();
	}

	private static int CompareItemRenderer(Transform x, Transform y)
	{
		var itemX = x.GetComponent<HeroItemSlot>();
		var itemY = y.GetComponent<HeroItemSlot>();

		return CompareItemData(itemX.ItemData, itemY.ItemData);
	}

	/// <summary>
	/// Higher values come first for the first three keys, tendency runs lowest first. For x
	/// unequipped (0) and y equipped (1), y minus x is 1, so x sorts after y.
	/// </summary>
	private static int CompareItemData(InventoryItemData x, InventoryItemData y)
	{
		//1穿上的装备排第一
		int result = y.equipped - x.equipped;
		if (result != 0)
			return result;

		//2按照品质排序
		result = y.equipment.quality - x.equipment.quality;
		if (result != 0)
			return result;

		//3按照等级排序
		result = y.equipment.heroLevelMin - x.equipment.heroLevelMin;
		if (result != 0)
			return result;

		//4按照倾向排
		result = x.equipment.tendency - y.equipment.tendency;
		return result;
	}

	/// <summary>
	/// 1、每次itemslot被点击时候刷新
	/// 2、onShow时刷新
	/// </summary>
	private void OnItemSlotClicked(InventoryItemData itemData)
	{
		m_ItemSlot.SetData(itemData);
		UpdateBenefitList(itemData);
		UpdateButtons(itemData);
		UpdateItemName(itemData);
		UpadteItemLevelRequired(itemData);
	}

	private void UpdateItemName(InventoryItemData itemData)
	{
		var staticInfo = ConfigManager.inst.DB_Items.GetItem(itemData.equipment.itemID);
		if (staticInfo != null)
		{
			m_ItemName.text = staticInfo.LocName;
			EquipmentManager.Instance.ConfigQualityLabelWithColor(m_ItemName, itemData.equipment.quality);
		}
	}

	private void UpadteItemLevelRequired(InventoryItemData itemData)
	{
		int level = itemData.equipment.heroLevelMin;
		m_ItemDescription.text = string.Format(Utils.XLAT("forge_equip_requirement"), level);

		// Red when the required level exceeds the hero's current level.
		if (level > PlayerData.inst.heroData.level)
		{
			m_ItemDescription.color = Color.red;
		}
		else
		{
			m_ItemDescription.color = Color.white;
		}
	}

	private void UpdateButtons(InventoryItemData itemData)
	{
		int equippedItemID = GetEquippedItemID();
		// hasEquipped means the slot holds some other item. Slot holding 42 with unequipped 57
		// selected shows Replace; an empty slot (0) shows Equip; selecting the equipped item shows
		// only Unequip.
		bool hasEquipped = equippedItemID != 0 && itemData.itemId != equippedItemID;
		bool canEquip = PlayerData.inst.heroData.level >= itemData.equipment.heroLevelMin;
		m_EquipButton.gameObject.SetActive(!itemData.isEquipped && !hasEquipped);
		m_ReplaceButton.gameObject.SetActive(!itemData.isEquipped && hasEquipped);
		m_UnequipButton.gameObject.SetActive(itemData.isEquipped);
		// Level gating greys out Equip and Replace but leaves them visible.
		m_EquipButton.isEnabled = canEquip;
		m_ReplaceButton.isEnabled = canEquip;
	}

	private void ClearBenefitList()
	{
		foreach (var br in m_BenefitList)
		{
			br.transform.parent = null;
			GameObject.Destroy(br.gameObject);
		}

		m_BenefitList.Clear();
	}

	private void UpdateBenefitList(InventoryItemData itemData)
	{
		ClearBenefitList();

		int internalId = itemData.equipment.internalId;
		int enhanceLevel = itemData.enhanced;

		// Property row for this item's internal id at its current enhancement level.
		var equipProperty = ConfigManager.inst.DB_EquipmentProperty.GetDataByEquipIDAndEnhanceLevel(
			internalId, enhanceLevel);

		var benefits = equipProperty.benefits.GetBenefitsPairs();

		for (int i = 0; i < benefits.Count; i++)
		{
			var benefit = benefits[i];
			// Each benefit's property id supplies the label, the formatted value and the icon for
			// one row.
			var propDef = ConfigManager.inst.DB_Properties[benefit.internalID];
			string name = propDef.Name;
			string value = propDef.ConvertToDisplayString(benefit.value);

			var brGo = GameObject.Instantiate<GameObject>(m_BenefitRenderer);
			brGo.SetActive(true);
			brGo.transform.parent = m_BenefitTable.transform;
			brGo.transform.localScale = Vector3.one;

			var br = brGo.GetComponent<HeroItemBenefitRenderer>();
			br.SetData(name, value, propDef.ImagePath);

			m_BenefitList.Add(br);
		}

		m_BenefitTable.Reposition();
		m_BenefitScrollView.ResetPosition();
	}

	#endregion

	#region Button Responders

	public void OnCloseClicked()
	{
		UIManager.inst.BackToPreDlg();
	}

	public void OnEquip()
	{
		// The item id is narrowed to int for the request; a failed result leaves the UI unchanged.
		EquipmentManager.Instance.Equip((int)m_ItemSlot.ItemData.itemId, (ret, data) =>
		{
			if (ret)
			{
				UpdateItemListAfterOperation();
			}
		});
	}

	public void OnUnequip()
	{
		EquipmentManager.Instance.UnEquip((int)m_ItemSlot.ItemData.itemId, (ret, data) =>
		{
			if (ret)
			{
				UpdateItemListAfterOperation();
			}
		});
	}

	public void OnReplace()
	{
		int equippedItemID = GetEquippedItemID();

		// Sends the id currently in the slot together with the selected one.
		EquipmentManager.Instance.ReplaceEquipment(equippedItemID, (int)m_ItemSlot.ItemData.itemId, (ret, data) =>
		{
			if (ret)
			{
				UpdateItemListAfterOperation();
			}
		});
	}

	#endregion

	private int GetEquippedItemID()
	{
		return PlayerData.inst.heroData.equipments.GetSlotEquipID((int)m_Parameter.equipmentType);
	}

	/// <summary>
	/// Refreshes in place rather than rebuilding: the detail panel for the same item, each row's
	/// own view, then a re-sort, since equipped state drives the order.
	/// </summary>
	private void UpdateItemListAfterOperation()
	{
		OnItemSlotClicked(m_ItemSlot.ItemData); // update buttons
		var iter = m_ItemDict.GetEnumerator();
		while (iter.MoveNext())
		{
			iter.Current.Value.UpdateUI();
		}

		RepositonItemGrid();
	}
}
