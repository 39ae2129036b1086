/*
 * Fills a scrolling grid with one row per wish well level, numbered from 1 up to the config
 * table's level count. Each row is a copy of m_ItemPrefab whose renderer gets that level's
 * amounts. Rows are kept in m_ItemList so they can be destroyed when the popup hides or rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingInfoWishWellMoreInfo : UI.Popup {
	public UIGrid m_Grid;
	public UIScrollView m_ScrollView;
	public GameObject m_ItemPrefab;

	private List<BuildingInfoWishWellMoreInfoItemRenderer> m_ItemList = new List<BuildingInfoWishWellMoreInfoItemRenderer>();

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		UpdateUI();
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		ClearData();
	}

	public void OnCloseButtonPressed()
	{
		UI.UIManager.inst.ClosePopup(ID, null);
	}

	private void ClearData()
	{
		int count = m_ItemList.Count;
		for (int i = 0; i < count; i++)
		{
			BuildingInfoWishWellMoreInfoItemRenderer item = m_ItemList[i];
			// Detaching first takes the row out of m_Grid's children at once. Destroy only removes
			// the object at the end of the frame, and a Reposition before then would still lay it
			// out.
			item.transform.parent = null;
			GameObject.Destroy(item.gameObject);
		}
		m_ItemList.Clear();
	}

	private void UpdateUI()
	{
		// Clearing first keeps repeated shows from stacking a second set of rows.
		ClearData();
		
		int count = ConfigManager.inst.DB_WishWell.GetLevelCount();
		for (int i = 0; i < count; i++)
		{
			int level = i + 1;
			WishWellData wishWellData = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(level);

			GameObject obj = GameObject.Instantiate(m_ItemPrefab) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);

			BuildingInfoWishWellMoreInfoItemRenderer itemRenderer = obj.GetComponent<BuildingInfoWishWellMoreInfoItemRenderer>();
			itemRenderer.SetData(level, wishWellData.Food, wishWellData.Wood, wishWellData.Ore, wishWellData.Silver, wishWellData.FreeGem);
			m_ItemList.Add(itemRenderer);
		}

		// The grid lays out the new rows, then the scroll view is returned to its start.
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}
}
