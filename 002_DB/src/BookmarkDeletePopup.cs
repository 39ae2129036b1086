/*
 * Confirmation popup for deleting a bookmark. It closes itself and then runs the onYes or onNo
 * callback from its Parameter, skipping any callback that is null.
 */
using UnityEngine;
using DB;
using UI;

public class BookmarkDeletePopup : Popup
{
	public delegate void OnYesCallback();
	public delegate void OnNoCallback();

	public class Parameter : Popup.PopupParameter
	{
		public OnYesCallback onYes;
		public OnNoCallback onNo;
	}


	private Parameter m_Parameter;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
	}

	/// <summary>
	/// Closing this way runs neither callback.
	/// </summary>
	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
	public void OnYesPressed()
	{
		OnClosePressed ();
		if (m_Parameter.onYes != null)
			m_Parameter.onYes ();
	}
	public void OnNoPressed()
	{
		OnClosePressed ();
		if (m_Parameter.onNo != null)
			m_Parameter.onNo ();
	}
}
