using System;
using System.Collections;
using UI;

/// <summary>
/// Edits the player's motto (the user row's signature); the caller's callback runs when the popup
/// closes, saved or not.
/// </summary>
public class PlayerProfileChangeMottoPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public Action closeCallBack;
	}

	public UIInput m_MottoInput;

	private Action m_CloseCallBack;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		m_CloseCallBack = parameter != null ? parameter.closeCallBack : null;
		m_MottoInput.value = PlayerData.inst.userData.signature;
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Action callback = m_CloseCallBack;
		m_CloseCallBack = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// The new motto comes back in the user row of the reply; the popup closes only on success.
	/// </summary>
	public void OnConfirmPressed()
	{
		Hashtable postData = new Hashtable();
		postData[DB.UserData.Params.SIGNATURE] = m_MottoInput.value;
		MessageHub.inst.GetPortByAction(PortType.UPDATE_SIGNATURE).SendRequest(postData, (bool ret, object data) =>
		{
			if (ret)
			{
				OnClosePressed();
			}
		}, true);
	}

	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
