/*
 * Drives one row of the blocked-users list. Setup stores the user id and fills the portrait and
 * name from the local user and alliance tables. The remove button asks ContactManager to unblock
 * that id, and the info button opens the profile dialog for it.
 */
using UnityEngine;

public class ContactBlockBar : MonoBehaviour
{
    long _uid;
    
    [System.Serializable]
    protected class Panel
    {
        public UITexture userIcon;
        public UILabel userName;
        public UISprite alliaceIcon;
        public UIButton BT_Remove;
    }
    [SerializeField]
    Panel panel;

    public void Setup(long uid)
    {
        // Kept so that the argument-less button handlers know which user this row shows.
        _uid = uid;
        var user = DB.DBManager.inst.DB_User.Get(uid);

        if (user != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.userIcon, DB.UserData.GetPortraitIconPath(user.portrait), null);
            if (user.allianceId != 0)
            {
                var alliance = DB.DBManager.inst.DB_Alliance.Get(user.allianceId);
                if(alliance != null)
                {
                    panel.userName.text = string.Format("({0}) {1}", alliance.allianceAcronym, user.userName);
                }
            }
            else
            {
                panel.userName.text = user.userName;
            }
        }
        // Rows are reused on each list refresh, so the button is switched back on even if an
        // earlier unblock turned it off.
        panel.BT_Remove.enabled = true;
    }

    public void OnRemoveButtonClick()
    {
        ContactManager.UnblockUser(_uid);
        panel.BT_Remove.enabled = false;
    }

    public void OnPlayerInfoButtonClick()
    {
        UI.UIManager.inst.OpenDlg(
            "PlayerProfile/PlayerProfileDlgDetail",
            new PlayerProfileDlgDetail.Parameter() { uid = _uid },
            true, true, true);
    }

    private void RemoveBlockCallback(bool result, object orgData)
    {
        if(result)
        {
            panel.BT_Remove.enabled = false;
        }
    }
}
