/*
 * One search-result row. Setup shows the name and a portrait parsed from an icon index string. The
 * invite button sends an add-contact request through ContactManager, and a successful reply
 * disables inviting for this row.
 */
using UnityEngine;

public class ContactInviteBar : MonoBehaviour
{
    long _uid;

    [System.Serializable]
    protected class Panel
    {
        public UITexture userIcon;
        public UILabel userName;

        public UIButton BT_invited;
    }
    [SerializeField]
    Panel panel;

    private bool _invitedEnable = true;
    public bool invitedEnable
    {
        get
        {
            return _invitedEnable;
        }
        set
        {
            // Writes to the button only on change. The field starts true, so setting true on a
            // fresh row leaves the button as the prefab has it.
            if (_invitedEnable != value)
            {
                _invitedEnable = value;
                panel.BT_invited.isEnabled = value;
            }
        }
    }

    public void OnInvitedClick()
    {
       ContactManager.AddContact(_uid, InviteClick);
    }

    public void OnPlayerInfoButtonClick()
    {
        UI.UIManager.inst.OpenDlg(
            "PlayerProfile/PlayerProfileDlgDetail",
            new PlayerProfileDlgDetail.Parameter() { uid = _uid },
            true, true, true);
    }

    void InviteClick(bool result, object orgData)
    {
        if (result == true)
        {
            invitedEnable = false;
        }
    }

    public void Setup(long uid, string userName, string iconIndex)
    {
        _uid = uid;
        BuilderFactory.Instance.HandyBuild(panel.userIcon, DB.UserData.GetPortraitIconPath(int.Parse(iconIndex)), null);
        panel.userName.text = userName;
    }
}
