using System;
using UnityEngine;
using DB;

/// <summary>
/// One equipment item of the hero: its icon, quality frame and a mark while it is worn. In a list,
/// a click selects it within its Group and reports the item.
/// </summary>
public class HeroItemSlot : MonoBehaviour
{
	[SerializeField]
	private UITexture m_ItemIcon;

	[SerializeField]
	private UITexture m_ItemQuality;

	[SerializeField]
	private GameObject m_Equipped;

	[SerializeField]
	private GameObject m_Selected;

	private InventoryItemData m_ItemData;
	private Group m_Group;
	private Action<InventoryItemData> m_OnClicked;

	public InventoryItemData ItemData
	{
		get { return m_ItemData; }
	}

	/// <summary>
	/// A slot given a group joins it; onClicked hears of the item on each click.
	/// </summary>
	public void SetData(InventoryItemData itemData, Group group = null, Action<InventoryItemData> onClicked = null)
	{
		m_ItemData = itemData;
		m_Group = group;
		m_OnClicked = onClicked;
		if (m_Group != null)
		{
			m_Group.AddMember(this);
		}
		UpdateUI();
	}

	/// <summary>
	/// Marks this slot selected and, in a group, clears the others.
	/// </summary>
	public void Selected()
	{
		if (m_Group != null)
		{
			m_Group.Select(this);
		}
		else
		{
			SetSelected(true);
		}
	}

	public void SetSelected(bool selected)
	{
		m_Selected.SetActive(selected);
	}

	/// <summary>
	/// Redraws from the item's current row, so a change of what is worn shows.
	/// </summary>
	public void UpdateUI()
	{
		BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemData.equipment.ImagePath);
		BuilderFactory.Instance.HandyBuild(m_ItemQuality, m_ItemData.equipment.QualityImagePath);
		m_Equipped.SetActive(m_ItemData.isEquipped);
	}

	public void OnClick()
	{
		Selected();
		if (m_OnClicked != null)
		{
			m_OnClicked(m_ItemData);
		}
	}

	private void OnDestroy()
	{
		BuilderFactory.Instance.Release(m_ItemIcon);
		BuilderFactory.Instance.Release(m_ItemQuality);
	}
}
