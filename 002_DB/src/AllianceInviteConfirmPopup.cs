using System.Collections;
using UI;

/// <summary>
/// Asks whether to invite a player into the player's alliance, and sends the invitation.
/// </summary>
public class AllianceInviteConfirmPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public long uid;
	}

	public UILabel m_PlayerName;

	private Parameter m_Parameter;

	/// <summary>
	/// The name stays empty when the player is not in the local user table.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		DB.UserData userData = DB.DBManager.inst.DB_User.Get(m_Parameter.uid);
		m_PlayerName.text = userData != null ? userData.userName : string.Empty;
	}

	/// <summary>
	/// Closes at once; the request's answer is not shown here.
	/// </summary>
	public void OnConfirmPressed()
	{
		Hashtable postData = new Hashtable();
		postData.Add("alliance_id", PlayerData.inst.allianceId);
		postData.Add("invite_uid", m_Parameter.uid);
		MessageHub.inst.GetPortByAction(PortType.ALLIANCE_SEND_INVITE).SendRequest(postData, null, true);
		OnClosePressed();
	}

	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
