/*
 * Row for one invitation the alliance has sent, showing the invited player's name, power, city
 * level and portrait from the local user and city databases. Its profile button opens that
 * player's profile dialog. Its revoke button asks the server to withdraw the invite, then raises
 * onRevoke so the owner rebuilds the list.
 */
using System.Collections;
using UI;

public class AllianceInvitesRevokePanel : UnityEngine.MonoBehaviour 
{
    public UITexture mIcon;
    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;

    public System.Action onRevoke;

    private DB.AllianceInvitedApplyData m_Candidate;
    private DB.UserData m_UserData;
    private DB.CityData m_CityData;

    public void SetDetails(DB.AllianceInvitedApplyData candidate)
    {
        m_Candidate = candidate;
        // User and city records are both read for the candidate's uid; unlike the high lord card,
        // power here is shown as a raw number without thousands grouping.
        m_UserData = DB.DBManager.inst.DB_User.Get(candidate.uid);
        m_CityData = DB.DBManager.inst.DB_City.GetByUid(candidate.uid);

        mName.text = m_UserData.userName;
        mPower.text = m_UserData.power.ToString();
        mLevel.text = m_CityData.level.ToString();

        BuilderFactory.Instance.HandyBuild(mIcon, m_UserData.PortraitIconPath, null, true);
    }

    public void OnProfilePressed()
    {
        PlayerProfileDlgDetail.Parameter p = new PlayerProfileDlgDetail.Parameter();
        p.uid = m_Candidate.uid;
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", p, true, true, true);
    }
    
    public void OnRevokeBtnPressed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("alliance_id", PlayerData.inst.allianceId);
        postData.Add("invite_uid", m_Candidate.uid);
        MessageHub.inst.GetPortByAction("Alliance:revokeInviteByAlliance").SendRequest(postData, OnRevoke, true);
    }

    private void OnRevoke(bool ret, object data)
    {
        // Raised whatever the reply's success flag, so the owning list is rebuilt after a failed
        // revoke too.
        if (onRevoke != null)
            onRevoke();
    }
}
