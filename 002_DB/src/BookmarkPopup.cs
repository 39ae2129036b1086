/*
 * Lists the player's bookmarks from DB_Bookmark in a scrolling grid, filtered by the selected
 * category tab and ordered newest first. Rows come from a pool and are tracked in m_ItemDict by
 * coordinate. This lets the store's remove and update events, subscribed while the popup is shown,
 * find and change single rows without a rebuild. Switching tabs clears every row and rebuilds from
 * the whole store. Each change ends by refreshing the empty tip and the grid order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;


public class BookmarkPopup : Popup
{
	public const string TOAST = "toast_bookmark_success";

	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
	public UIToggle[] m_Categories;
	public GameObject m_ItemPrefab;
	public GameObject m_ItemRoot;
	public GameObject m_Tip;

	/// <summary>
	/// Holds one row per coordinate; Add throws if two shown bookmarks share a coordinate.
	/// </summary>
	private Dictionary<Coordinate, BookmarkItemRenderer> m_ItemDict = new Dictionary<Coordinate, BookmarkItemRenderer>();
	private GameObjectPool m_ItemPool = new GameObjectPool();
	private int m_SelectedIndex = -1;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		DBManager.inst.DB_Bookmark.onDataReomve += OnBookmarkDataRemove;
		DBManager.inst.DB_Bookmark.onDataUpdated += OnBookmarkDataUpdated;

		m_ItemPool.Initialize (m_ItemPrefab, m_ItemRoot);

		// Set to -1 so that the following OnToggleValueChanged sees a change to tab 0 and always
		// builds the list.
		m_SelectedIndex = -1;
		m_Categories [0].Set (true);
		OnToggleValueChanged ();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);

		// Unsubscribing here stops store events from reaching a hidden popup whose rows have
		// already been returned to the pool.
		DBManager.inst.DB_Bookmark.onDataReomve -= OnBookmarkDataRemove;
		DBManager.inst.DB_Bookmark.onDataUpdated -= OnBookmarkDataUpdated;

		ClearData ();
		m_ItemPool.Clear ();
	}

	public void OnCloseButtonPressed()
	{
		UIManager.inst.ClosePopup (ID, null);
	}

	public void OnToggleValueChanged()
	{
		int index = GetSelectedIndex ();
		if (index != m_SelectedIndex) {
			m_SelectedIndex = index;
			UpdateData (m_SelectedIndex);
		}
	}

	private int GetSelectedIndex()
	{
		for(int i =0;i < m_Categories.Length;i++)
		{
			if (m_Categories [i].value == true)
				return i;
		}
		return -1;
	}

	private void ClearData()
	{
		foreach (var kv in m_ItemDict) {
			GameObject go = kv.Value.gameObject;
			go.SetActive (false);
			m_ItemPool.Release (go);
		}
		m_ItemDict.Clear ();
	}

	private void UpdateTip()
	{
		m_Tip.SetActive (m_ItemDict.Count == 0);
	}

	private void UpdateData(int index)
	{
		ClearData ();

		foreach (Bookmark bookmark in DBManager.inst.DB_Bookmark.data.Values) {
			// Filters by m_SelectedIndex, which OnToggleValueChanged sets before calling here, so
			// it equals index.
			if (CanShow (m_SelectedIndex, bookmark))
			{
				BookmarkItemRenderer render = CreateItemRenderer (index, bookmark);
				m_ItemDict.Add (bookmark.coordinate, render);
			}
		}

		UpdateTip ();
		Reposition ();
	}

	private void OnBookmarkDataRemove(Bookmark bookmark)
	{
		BookmarkItemRenderer render;
		m_ItemDict.TryGetValue (bookmark.coordinate, out render);
		m_ItemDict.Remove (bookmark.coordinate);
		GameObject go = render.gameObject;
		go.SetActive (false);
		m_ItemPool.Release (go);

		UpdateTip ();
		Reposition ();
	}

	private void OnBookmarkDataUpdated(Bookmark bookmark)
	{
		BookmarkItemRenderer render;
		m_ItemDict.TryGetValue (bookmark.coordinate, out render);
		// A new bookmark that the tab shows gets its row; one the tab filters out has none.
		if (render == null && CanShow (m_SelectedIndex, bookmark)) {
			m_ItemDict.Add (bookmark.coordinate, CreateItemRenderer (m_ItemDict.Count, bookmark));
			Reposition ();
		}
		else if (render != null)
			render.UpdateUI ();
		UpdateTip ();
	}

	private BookmarkItemRenderer CreateItemRenderer(int index, Bookmark bookmark)
	{
		GameObject go = m_ItemPool.AddChild (m_Grid.gameObject);
		go.SetActive (true);
		BookmarkItemRenderer render = go.GetComponent<BookmarkItemRenderer> ();
		render.SetData (bookmark);
		return render;
	}

	private void Reposition()
	{
		// Called after any change in the number of rows, so the order and the scroll position
		// follow the current rows.
		m_Grid.sorting = UIGrid.Sorting.Custom;
		m_Grid.onCustomSort = new Comparison<Transform> (Compare);
		m_Grid.Reposition ();
		m_ScrollView.ResetPosition ();
		m_ScrollView.gameObject.SetActive (false);
		m_ScrollView.gameObject.SetActive (true);

	}

	/// <summary>
	/// Sorts by ctime, descending. With x at 100 and y at 250 the result is 150, so x is placed
	/// after y and newer bookmarks come first.
	/// </summary>
	static private int Compare(Transform x, Transform y)
	{

		BookmarkItemRenderer xRender = x.GetComponent<BookmarkItemRenderer> ();
		BookmarkItemRenderer yRender = y.GetComponent<BookmarkItemRenderer> ();

		return (int)(yRender.Bookmark.ctime - xRender.Bookmark.ctime);
	}

	/// <summary>
	/// Tab 0 shows every bookmark, and tabs 1 to 3 show alliance, enemy and landmark bookmarks.
	/// This is shifted by one from the popups' type toggles, where 0 is alliance. Any other index,
	/// including -1, shows nothing.
	/// </summary>
	private bool CanShow(int index,Bookmark bookmark)
	{
		if (index == 0)
			return true;
		else if (index == 1) {
			if (bookmark.type == (int)Bookmark.Type.TYPE_ALLIANCE)
				return true;
		} else if (index == 2) {
			if (bookmark.type == (int)Bookmark.Type.TYPE_ENEMY)
				return true;
		} else if (index == 3) {
			if (bookmark.type == (int)Bookmark.Type.TYPE_LANDMARK)
				return true;
		}

		return false;
	}

}
