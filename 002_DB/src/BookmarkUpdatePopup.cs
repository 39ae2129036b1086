/*
 * Edits an existing bookmark's name and category. OnShow shows the bookmark's coordinates and name
 * and selects the toggle for its type. OnUpdatePressed writes the input text and the chosen type
 * back onto the bookmark, sends it as a "Player:modifyBookmark" request and closes at once. The
 * toast is raised from the server callback.
 */
using System;
using System.Collections;
using UnityEngine;
using DB;
using UI;

public class BookmarkUpdatePopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public Bookmark bookmark;
	}

	public UILabel m_K;
	public UILabel m_X;
	public UILabel m_Y;
	public UIToggle[] m_Toggles;
	public UIInput m_Input;

	private Bookmark m_Bookmark;
	private int m_SelectedIndex = -1;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		m_Bookmark	= param.bookmark;

		UpdateUI();
		// Set after UpdateUI so it matches the bookmark's type even if setting the toggle there
		// raised OnToggleChanged.
		m_SelectedIndex = GetIndex(m_Bookmark.type);
	}

	public void UpdateUI()
	{
		m_K.text = m_Bookmark.coordinate.K.ToString();
		m_X.text = m_Bookmark.coordinate.X.ToString();
		m_Y.text = m_Bookmark.coordinate.Y.ToString();
		m_Input.value = m_Bookmark.markName;
		m_Toggles [GetIndex(m_Bookmark.type)].Set (true);
	}


	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
	public void OnToggleChanged()
	{
		m_SelectedIndex = GetSelectedIndex ();
	}
	public void OnUpdatePressed()
	{
		m_Bookmark.markName = m_Input.value;
		// If no toggle change fired since opening, m_SelectedIndex still holds the bookmark's own
		// type, so the type is kept.
		m_Bookmark.type = GetBookmarkType ();

		// Encode runs after the fields are written, so the request carries the edited name and
		// type along with the bookmark's coordinate.
		Hashtable request = m_Bookmark.Encode ();
		request.Add ("uid", PlayerData.inst.uid);
		MessageHub.inst.GetPortByAction ("Player:modifyBookmark").SendRequest (request,(ret,data)=> {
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
	/// An unknown type maps to toggle 0, so saving without touching the toggles stores the bookmark
	/// as alliance.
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
