/*
 * Right-side equipment inventory of HeroDlg2, holding the selected and equipped item ids, maps of
 * items and slots by id, and equip, enhance and embed buttons. The help button opens the info
 * popup for the selected item. The back button returns both HeroDlg2 areas to their default views
 * and hides the back button.
 */
using System;
using System.Collections.Generic;
using DB;
using Data;
using UnityEngine;

public class HeroItemFilter : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UIButton equip;
		public UIButton enhance;
		public UIButton embed;
		public UILabel equipText;

		public enum ButtonType
		{
			Equip,
			Enhance,
			Embed
		}

		/// <summary>
		/// Returns the button for a type; a value outside the three cases gives null.
		/// </summary>
		public UIButton this[ButtonType type]
		{
			get
			{
				switch (type)
				{
					case ButtonType.Equip:
						return equip;

					case ButtonType.Enhance:
						return enhance;

					case ButtonType.Embed:
						return embed;

					default:
						return null;
				}
			}
		}
	}

	public long selectItemId;
	public long equipedId;
	Dictionary<long, InventoryItemData> items;
	Dictionary<long, ItemSlot_New> itemSlots;

	[SerializeField]
	private Panel panel;
	public HeroDlg2 heroDlg;

	public GameObject itemSlotOrg;
	public UIGrid itemSlotsGrid;
	public GameObject filterArrows;
	public UILabel itemTypeName;
	private int _itemTypeFilterIndex = 0;

	public int accessorySlotIndex = -1;

	public HeroInfoPopup infoPopup;

	public void SlotClicked(long itemId)
	{
	}

	public void OnHelpClick()
	{
		infoPopup.gameObject.SetActive(true);
		infoPopup.Init(selectItemId);
	}

	public void OnEquipClick()
	{
	}

	public void OnEnhanceClick()
	{
	}

	public void EmbedClick()
	{
	}

	public void OnBackClick()
	{
		heroDlg.SelectRightArea(HeroDlg2.HeroRightType.none);
		heroDlg.SelectLeftArea(HeroDlg2.HeroLeftType.none);
		heroDlg.backButton.SetActive(false);
	}
}
