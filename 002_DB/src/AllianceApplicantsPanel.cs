using System.Collections;
using UI;

/// <summary>
/// One application row of the recruitment dialog, with accept and deny buttons.
/// </summary>
public class AllianceApplicantsPanel : UnityEngine.MonoBehaviour
{
	public UITexture mIcon;
	public UILabel mName;
	public UILabel mPower;
	public UILabel mLevel;

	public System.Action onAccept;
	public System.Action onDeny;

	private DB.AllianceInvitedApplyData m_Candidate;

	public void SetDetails(DB.AllianceInvitedApplyData candidate)
	{
		m_Candidate = candidate;
		// As in the sent invitations list, the user and city records must already be loaded for
		// this uid.
		DB.UserData userData = DB.DBManager.inst.DB_User.Get(candidate.uid);
		DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(candidate.uid);

		mName.text = userData.userName;
		mPower.text = userData.power.ToString();
		mLevel.text = cityData.level.ToString();

		BuilderFactory.Instance.HandyBuild(mIcon, userData.PortraitIconPath, null, true);
	}

	public void OnAcceptBtnPressed()
	{
		SendAnswer("accept", OnAccept);
	}

	public void OnDenyBtnPressed()
	{
		SendAnswer("deny", OnDeny);
	}

	private void SendAnswer(string operate, System.Action<bool, object> callback)
	{
		Hashtable postData = new Hashtable();
		postData.Add("alliance_id", PlayerData.inst.allianceId);
		postData.Add("apply_uid", m_Candidate.uid);
		postData.Add("operate", operate);
		MessageHub.inst.GetPortByAction(PortType.ALLIANCE_ACCEPT_OR_DENY_APPLY_BY_ALLIANCE).SendRequest(postData, callback, true);
	}

	/// <summary>
	/// onAccept and onDeny are raised whatever the server returned, so the list is rebuilt either
	/// way.
	/// </summary>
	private void OnAccept(bool ret, object data)
	{
		if (onAccept != null)
			onAccept();
	}

	private void OnDeny(bool ret, object data)
	{
		if (onDeny != null)
			onDeny();
	}
}
