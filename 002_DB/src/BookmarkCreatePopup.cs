/*
 * Lets the player save the tapped map tile as a bookmark. OnShow takes the tile from its
 * Parameter, fills the coordinate labels and a default name, and selects the first category
 * toggle. OnToggleChanged tracks the chosen toggle. OnCreatePressed builds a Bookmark from the
 * input text, the chosen type and the tile's location, then sends it as a "Player:addBookmark"
 * request. The popup closes right after sending, and the toast is raised only when the server
 * callback runs.
 */
using System;
using System.Collections;
using UnityEngine;
using DB;
using UI;
using I2.Loc;

public class BookmarkCreatePopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public TileData tileData;
	}

	public UILabel m_K;
	public UILabel m_X;
	public UILabel m_Y;
	public UIToggle[] m_Toggles;
	public UIInput m_Input;

	private Parameter m_Parameter;
	private int m_SelectedIndex = -1;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		// Reset on each show so a choice from an earlier opening is not reused. Index 0 is
		// preselected, and both 0 and -1 map to alliance in GetBookmarkType, so the type stays
		// alliance until the player picks another toggle.
		m_SelectedIndex = -1;
		UpdateUI();
	}

	public void UpdateUI()
	{
		m_K.text = m_Parameter.tileData.Location.K.ToString();
		m_X.text = m_Parameter.tileData.Location.X.ToString();
		m_Y.text = m_Parameter.tileData.Location.Y.ToString();
		m_Input.value = GetDefaultName(m_Parameter.tileData);
		m_Toggles [0].Set (true);
	}

	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
	public void OnToggleChanged()
	{
		m_SelectedIndex = GetSelectedIndex ();
	}
	public void OnCreatePressed()
	{
		Bookmark bookmark = new Bookmark ();
		bookmark.markName = m_Input.value;
		bookmark.type = GetBookmarkType ();
		bookmark.coordinate = m_Parameter.tileData.Location;
		Hashtable request = bookmark.Encode ();
		// The encoded bookmark does not carry the player id, so uid is added to the request before
		// it is sent.
		request.Add ("uid", PlayerData.inst.uid);
		MessageHub.inst.GetPortByAction ("Player:addBookmark").SendRequest (request,(ret,data)=> {
			ToastManager.Instance.AddBasicToast(BookmarkPopup.TOAST);
		});
		OnClosePressed ();
	}

	private int GetSelectedIndex()
	{
		for(int i =0;i < m_Toggles.Length;i++)
		{
			if (m_Toggles [i].value == true)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// City tiles use the owner's user name. Other tiles use a translated key; in the default case
	/// the key is the tileset prefab name followed by "_name".
	/// </summary>
	private string GetDefaultName(TileData tileData)
	{
		switch (tileData.TileType) {
		case TileType.City:
			DB.UserData userData = DBManager.inst.DB_User.Get(tileData.OwnerID);
			return userData.userName;
		case TileType.GveCamp:
			return ScriptLocalization.Get("gve_tile_name",false);
		case TileType.AllianceFortress:
			return Utils.XLAT("tiles_alliance_fort_name");
		default:
			return Utils.XLAT (PVPMapData.Tileset [m_Parameter.tileData.TileID].PrefabName +"_name");
		}


	}

	private int GetBookmarkType()
	{
		switch (m_SelectedIndex) {
		case 0:
			return (int)Bookmark.Type.TYPE_ALLIANCE;
		case 1:
			return (int)Bookmark.Type.TYPE_ENEMY;
		case 2:
			return (int)Bookmark.Type.TYPE_LANDMARK;
		default:
			return (int)Bookmark.Type.TYPE_ALLIANCE;
		}
	}
	/// <summary>
	/// The inverse of GetBookmarkType. An unknown type maps to toggle 0.
	/// </summary>
	private int GetIndex(int type)
	{
		switch (type) {
		case (int)Bookmark.Type.TYPE_ALLIANCE:
			return 0;
		case (int)Bookmark.Type.TYPE_ENEMY:
			return 1;
		case (int)Bookmark.Type.TYPE_LANDMARK:
			return 2;
		default:
			return 0;
		}
	}
}
