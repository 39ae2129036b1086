/*
 * One row in the bookmark list, showing a bookmark's icon, name and coordinates and offering edit,
 * delete and go-to actions. Edit and delete open further popups that receive this row's bookmark.
 * Go-to closes every popup and moves the map to the bookmark.
 */
using System.Collections;
using UnityEngine;
using UI;
using DB;

public class BookmarkItemRenderer : MonoBehaviour
{
	public UISprite m_TileIcon;
	public UILabel  m_TileName;
	public UILabel m_K;
	public UILabel m_X;
	public UILabel m_Y;

	private Bookmark m_Bookmark;

	public void SetData(Bookmark bookmark)
	{
		m_Bookmark = bookmark;
		UpdateUI ();
	}
	public Bookmark Bookmark
	{
		get { return m_Bookmark; }
	}

	public void UpdateUI()
	{
		m_TileIcon.spriteName = Utils.GetIconSpriteName (m_Bookmark.type);
		m_TileName.text = m_Bookmark.markName;
		m_K.text = m_Bookmark.coordinate.K.ToString ();
		m_X.text = m_Bookmark.coordinate.X.ToString ();
		m_Y.text = m_Bookmark.coordinate.Y.ToString ();
	}

	public void OnEditClick()
	{
		UIManager.inst.OpenPopup ("Bookmark/BookmarkUpdatePopup", new BookmarkUpdatePopup.Parameter {
			bookmark = m_Bookmark
		});
	}

	public void OnDeleteClick()
	{
		BookmarkDeletePopup.Parameter param = new BookmarkDeletePopup.Parameter ();
		// The delete request is sent only after the player confirms, and it has no response
		// handler. This row is not removed here; BookmarkPopup drops rows when DB_Bookmark raises
		// its remove event.
		param.onYes = delegate() {
			Hashtable request = m_Bookmark.Encode();
			request.Add ("uid", PlayerData.inst.uid);
			MessageHub.inst.GetPortByAction ("Player:deleteBookmark").SendRequest (request);
		};
		UIManager.inst.OpenPopup ("Bookmark/BookmarkDeletePopup", param);
	}


	public void OnGotoClick()
	{
		UIManager.inst.CloseAllPopup ();
		PVPSystem.inst.Map.GotoLocation (m_Bookmark.coordinate, false);
		PVPSystem.inst.Map.ShowCircleAt(m_Bookmark.coordinate);
	}
}
