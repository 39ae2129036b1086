/*
 * Row for one player found by the invite search, showing name, power, level and portrait with
 * invite and profile buttons. The invite button sends the alliance's invite request for the stored
 * member id. Only a successful reply raises onInviteSucceed for the owning dialog.
 */
using System.Collections;
using UI;

public class AllianceInviteSearchPanel : UnityEngine.MonoBehaviour 
{
    public UITexture mIcon;
    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;

    public System.Action onInviteSucceed;

    /// <summary>
    /// Stays -1 until SetDetails stores the searched player's uid.
    /// </summary>
    private int m_MemberID = -1;
    public void SetDetails(int memberID, string name, int power, int level, int portrait)
    {
        m_MemberID = memberID;
        
        mName.text = name;
        mPower.text = power.ToString();
        mLevel.text = level.ToString();

        string texturePrefix = "Texture/Hero/Portrait_Icon/";
        string prefix = texturePrefix + "player_portrait_icon_";
        // The portrait number is appended to a fixed path: portrait 3 gives
        // "Texture/Hero/Portrait_Icon/player_portrait_icon_3".
        string texturePath = prefix + portrait;

        BuilderFactory.Instance.HandyBuild(mIcon, texturePath, null, true);
    }

    public void OnInviteBtnPressed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("alliance_id", PlayerData.inst.allianceId);
        postData.Add("invite_uid", m_MemberID);
        MessageHub.inst.GetPortByAction("Alliance:allianceSendInvite").SendRequest(postData, AllianceInvitedMemberCallback, true);
    }

    public void OnInfoBtnPressed()
    {
        PlayerProfileDlgDetail.Parameter p = new PlayerProfileDlgDetail.Parameter();
        p.uid = m_MemberID;
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", p, true, true, true);
    }

    private void AllianceInvitedMemberCallback(bool ret, object data)
    {
        // A failed reply raises nothing, so the owner's lists stay as they were.
        if (ret)
        {
            if (onInviteSucceed != null)
                onInviteSucceed();
        }
    }
}
