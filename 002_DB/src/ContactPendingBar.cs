using UnityEngine;

/// <summary>
/// One row of the received contact invitations. It shows the inviter's portrait and name, with
/// buttons to accept or deny; both are disabled once an answer was sent. The list refreshes when
/// the contact data changes.
/// </summary>
public class ContactPendingBar : MonoBehaviour
{
	long _uid;

	[System.Serializable]
	protected class Panel
	{
		public UITexture userIcon;
		public UILabel userName;
		public UIButton BT_Accept;
		public UIButton BT_Deny;
	}
	[SerializeField]
	Panel panel;

	public void Setup(long uid)
	{
		_uid = uid;
		var user = DB.DBManager.inst.DB_User.Get(uid);

		if (user != null)
		{
			BuilderFactory.Instance.HandyBuild(panel.userIcon, DB.UserData.GetPortraitIconPath(user.portrait), null);
			panel.userName.text = user.userName;
		}
		// Bars are pooled, so buttons disabled by an earlier answer are enabled again.
		panel.BT_Accept.isEnabled = true;
		panel.BT_Deny.isEnabled = true;
	}

	public void OnAcceptButtonClick()
	{
		ContactManager.AcceptInvited(_uid);
		panel.BT_Accept.isEnabled = false;
		panel.BT_Deny.isEnabled = false;
	}

	public void OnDenyButtonClick()
	{
		ContactManager.DenyInvited(_uid);
		panel.BT_Accept.isEnabled = false;
		panel.BT_Deny.isEnabled = false;
	}
}
