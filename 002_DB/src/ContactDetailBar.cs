/*
 * Shows one friend in the contact list with a portrait, a name and an online indicator that
 * switches between two inspector colors. The owning list calls Setup for each friend and
 * subscribes to onBarClick. The bar and manage buttons both forward this row's uid through
 * onBarClick, and the info button opens the profile dialog for that uid.
 */
using UnityEngine;

public class ContactDetailBar : MonoBehaviour
{
    

    [System.Serializable]
    protected class Panel
    {
        [Tooltip("The Contact bar online color")]
        public Color onlineColor;
        [Tooltip("The Contact bar offline color")]
        public Color offlineColor;

        public UISprite state;
        public UITexture playerIcon;
        public UILabel playerName;

        public UIButton BT_Bar;
        public UIButton BT_Manage;
    }
    [SerializeField]
    Panel panel;
        

    public long uid { get; private set; }
    private bool _isOnline = true;
    public bool isOnline
    {
        get
        {
            return _isOnline;
        }
        set
        {
            // Only a real change recolors the state sprite. Because the field starts true, a first
            // Setup with true leaves the sprite with whatever color it already has.
            if (_isOnline != value)
            {
                _isOnline = value;
                panel.state.color = _isOnline ? panel.onlineColor : panel.offlineColor;
            }
        }
    }

    public System.Action<long> onBarClick;
    public void OnBarClick()
    {
        if(onBarClick != null)
        {
            onBarClick(uid);
        }
    }

    public void OnManagerButtonClick()
    {
        onBarClick(uid);
    }

    public void OnPlayerInfoButtonClick()
    {
        UI.UIManager.inst.OpenDlg(
            "PlayerProfile/PlayerProfileDlgDetail",
            new PlayerProfileDlgDetail.Parameter() { uid = uid},
            true, true, true);
    }

    public void Setup(long inUid, bool onlineState)
    {
        this.isOnline = onlineState;
        uid = inUid;
        var user = DB.DBManager.inst.DB_User.Get(inUid);

        if (user != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.playerIcon, DB.UserData.GetPortraitIconPath(user.portrait), null);
            // With an alliance, the name is prefixed with its acronym. For example, acronym ABC
            // and name Bob give "(ABC) Bob".
            if(user.allianceId != 0)
            {
                var alliance = DB.DBManager.inst.DB_Alliance.Get(user.allianceId);
                if (alliance != null)
                {
                    panel.playerName.text = string.Format("({0}) {1}", alliance.allianceAcronym, user.userName);
                }
            }
            else
            {
                panel.playerName.text = user.userName;
            }
        }
    }
}
