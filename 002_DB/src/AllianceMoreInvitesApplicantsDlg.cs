/*
 * Dialog with two tabs listing the player's pending alliance invitations and the join applications
 * the player has sent. Both lists come from the same per-user records in DB_AllianceInviteApply
 * and are split by status. UpdateReceivedInvites and UpdateSentApplications rebuild their list
 * from scratch when the dialog opens, when a tab is picked, when AllianceManager raises a related
 * event, or when a row's request succeeds. Rows are prefab copies kept in the page's
 * mSearchResultList so the next rebuild can destroy them, and each page's badge shows its row
 * count. OnShow subscribes to AllianceManager events and OnHide removes them, so the two calls
 * must pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AllianceMoreInvitesApplicantsDlg : Dialog
{
    /// <summary>
    /// Inspector-set references for the received-invitations tab; mSearchResultList holds the rows
    /// built at runtime and is hidden from the Inspector.
    /// </summary>
    [Serializable]
    public class AllianceInvitesPage
    {
        public GameObject mAllianceInvitesItemPrefab;
        public GameObject mNoDataMessage;
        public UITable mItemsTable;
        public UIScrollView mScrollView;
        public GameObject mBadge;
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    /// <summary>
    /// Same layout for the sent-applications tab; its rows come from mApplicantItemPrefab and wire
    /// a revoke button instead of accept and deny.
    /// </summary>
    [Serializable]
    public class ApplicationsSentPage
    {
        public GameObject mApplicantItemPrefab;
        public GameObject mNoDataMessage;
        public UITable mItemsTable;
        public UIScrollView mScrollView;
        public GameObject mBadge;
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    public GameObject mInvitesRoot;
    public GameObject mApplicantsRoot;

    public AllianceInvitesPage mAllianceInvitesPage = new AllianceInvitesPage();
    public ApplicationsSentPage mApplicationsSentPage = new ApplicationsSentPage();

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        // Badges start hidden; each update method turns its badge on only when its list has at
        // least one row.
        mAllianceInvitesPage.mBadge.SetActive(false);
        mApplicationsSentPage.mBadge.SetActive(false);

        PageTabsMonitor tabsMonitor = this.gameObject.transform.GetComponentInChildren<PageTabsMonitor>();
        // The handler is attached before SetCurrentTab so that any selection event raised by that
        // call already reaches OnTabSelected.
        tabsMonitor.onTabSelected += OnTabSelected;
        tabsMonitor.SetCurrentTab(0, true);

        // Both lists are filled here whichever tab is shown, so both badges carry counts from the
        // start.
        UpdateReceivedInvites();
        UpdateSentApplications();
        RegisterListeners();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        // Drops the three AllianceManager handlers added in OnShow, so events arriving while
        // hidden no longer rebuild the lists.
        UnregisterListeners();
    }

    private void RegisterListeners()
    {
        AllianceManager.Instance.onPushDenyApplication += OnServerPushDenyApplication;
        AllianceManager.Instance.onInviteChanged += OnInviteChanged;
        AllianceManager.Instance.onJoin += OnJoinAlliance;
    }

    private void UnregisterListeners()
    {
        AllianceManager.Instance.onPushDenyApplication -= OnServerPushDenyApplication;
        AllianceManager.Instance.onInviteChanged -= OnInviteChanged;
        AllianceManager.Instance.onJoin -= OnJoinAlliance;
    }

    /// <summary>
    /// Once PlayerData.inst.allianceId is nonzero, both updates return early with the no-data
    /// message shown, which empties both tabs.
    /// </summary>
    private void OnJoinAlliance()
    {
        UpdateSentApplications();
        UpdateReceivedInvites();
    }
    
    /// <summary>
    /// The pushed payload is not read; the whole sent list is reloaded from the local records.
    /// </summary>
    private void OnServerPushDenyApplication(object data)
    {
        UpdateSentApplications();
    }

    private void OnInviteChanged()
    {
        UpdateReceivedInvites();
    }

    //更新“受到的邀请”窗口
    private void UpdateReceivedInvites()
    {
        foreach (GameObject go in mAllianceInvitesPage.mSearchResultList)
        {
            // Destroy takes effect later in the frame, so each row is detached first to keep it
            // out of the table's Reposition below.
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mAllianceInvitesPage.mSearchResultList.Clear();
        
        //如果玩家已加入联盟，受到的“加入联盟”的邀请将失效。即更新窗口中不显示特定联盟的购请信息
        if (PlayerData.inst.allianceId != 0)
        {
            mAllianceInvitesPage.mBadge.SetActive(false);
            mAllianceInvitesPage.mNoDataMessage.SetActive(true);
            return;
        }

        int invitesCount = 0;
        // The same per-user list also feeds UpdateSentApplications, and only records with status
        // inviting become rows here. For example, two inviting records and one asking record give
        // two rows and a badge of 2 on this tab, and a badge of 1 on the other.
        List<DB.AllianceInvitedApplyData> inviteList = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByUid(PlayerData.inst.uid);
        foreach(var inviteData in inviteList)
        {
            if (inviteData.status == DB.AllianceInvitedApplyData.Status.inviting)
            {
                AllianceInvitesPanel panel = Utils.DuplicateGOB(mAllianceInvitesPage.mAllianceInvitesItemPrefab).GetComponent<AllianceInvitesPanel>();
                mAllianceInvitesPage.mSearchResultList.Add(panel.gameObject);
                panel.gameObject.SetActive(true);
                // Accept and deny callbacks receive the alliance id; each ends in a server request
                // whose success rebuilds this list.
                panel.onInviteAcceptPressed += OnAcceptAllianceInviteBtnPressed;
                panel.onInviteDenyPressed += OnDenyAllianceInviteBtnPressed;
                // Row details come from the cached alliance record; the gift level is looked up in
                // config from its giftPoints cast to int.
                DB.AllianceData data = DB.DBManager.inst.DB_Alliance.Get(inviteData.allianceId);
                int allianceID = (int)data.allianceId;
                int symbolCode = data.allianceSymbolCode;
                string alianceAcronym = data.allianceAcronym;
                int level = data.allianceLevel;
                int memberCount = data.memberCount;
                string allianceName = data.allianceName;
                long power = data.power;
                int maxMemberCount = data.memberMax;
                int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)data.giftPoints);
                string message = data.publicMessage;
                panel.SetDetails(allianceID, symbolCode, alianceAcronym, allianceName, level, memberCount, maxMemberCount, power, giftLevel, message);
                invitesCount++;
            }
        }
        // The table is laid out and the scroll view reset only after all rows exist, so the list
        // opens at its top.
        mAllianceInvitesPage.mItemsTable.Reposition();
        mAllianceInvitesPage.mScrollView.ResetPosition();

        if(invitesCount > 0)
        {
            mAllianceInvitesPage.mNoDataMessage.SetActive(false);
            mAllianceInvitesPage.mBadge.SetActive(true);
            // LabelBinder writes the count into the badge's label.
            mAllianceInvitesPage.mBadge.GetComponent<LabelBinder>().SetLabels(invitesCount);
        }
        else
        {
            mAllianceInvitesPage.mBadge.SetActive(false);
            mAllianceInvitesPage.mNoDataMessage.SetActive(true);
        }
    }

    //更新“发出的申请”窗口
    private void UpdateSentApplications()
    {
        foreach (GameObject go in mApplicationsSentPage.mSearchResultList)
        {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mApplicationsSentPage.mSearchResultList.Clear();

        //玩家已加入即拒绝申请
        if (PlayerData.inst.allianceId != 0)
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(true);
            mApplicationsSentPage.mBadge.SetActive(false);
            return;
        }
        
        // Reads the same records as the invites page, keeping only those with status asking.
        List<DB.AllianceInvitedApplyData> applicationList = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByUid(PlayerData.inst.uid);
        int applicationsCount = 0;
        foreach (var applicationData in applicationList)
        {
            if (applicationData.status == DB.AllianceInvitedApplyData.Status.asking)
            {
                AllianceInvitesPanel panel = Utils.DuplicateGOB(mApplicationsSentPage.mApplicantItemPrefab).GetComponent<AllianceInvitesPanel>();
                mApplicationsSentPage.mSearchResultList.Add(panel.gameObject);
                panel.gameObject.SetActive(true);
                // Only the revoke callback is wired for these rows.
                panel.onRevokeBtnPressed += OnRevokeSentApplication;
                DB.AllianceData data = DB.DBManager.inst.DB_Alliance.Get(applicationData.allianceId);
                int allianceID = (int)data.allianceId;
                int symbolCode = data.allianceSymbolCode;
                string alianceAcronym = data.allianceAcronym;
                int level = data.allianceLevel;
                int memberCount = data.memberCount;
                string allianceName = data.allianceName;
                long power = data.power;
                int maxMemberCount = data.memberMax;
                int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)data.giftPoints);
                string message = data.publicMessage;
                panel.SetDetails(allianceID, symbolCode, alianceAcronym, allianceName, level, memberCount, maxMemberCount, power, giftLevel, message);
                applicationsCount++;
            }
        }
        mApplicationsSentPage.mItemsTable.Reposition();
        mApplicationsSentPage.mScrollView.ResetPosition();

        if(applicationsCount > 0)
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(false);
            mApplicationsSentPage.mBadge.SetActive(true);
            mApplicationsSentPage.mBadge.GetComponent<LabelBinder>().SetLabels(applicationsCount);
        }
        else
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(true);
            mApplicationsSentPage.mBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Tab 0 is invitations and tab 1 is applications; other indices are ignored.
    /// </summary>
    private void OnTabSelected(int selectedTab)
    {
        switch (selectedTab)
        {
            case 0:
                OnInvitesTabPressed();
                break;

            case 1:
                OnApplicationsTabPressed();
                break;

            default:
                break;
        }
    }

    //关闭button触发
    public void OnDlgClosePressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    //tab button触发
    public void OnInvitesTabPressed()
    {
        // Switching tabs toggles the two root objects and rebuilds the newly visible list from the
        // current records.
        mInvitesRoot.SetActive(true);
        mApplicantsRoot.SetActive(false);
        UpdateReceivedInvites();
    }

    //tab button触发
    public void OnApplicationsTabPressed()
    {
        mInvitesRoot.SetActive(false);
        mApplicantsRoot.SetActive(true);
        UpdateSentApplications();
    }

    //接受联盟邀请的回掉函数
    private void OnAcceptAllianceInviteBtnPressed(int allianceID)
    {
        // On success the list is rebuilt and the dialog closed; on failure nothing changes.
        AllianceManager.Instance.AcceptInvitation(allianceID, (ret, data) =>
        {
            if (ret)
            {
                UpdateReceivedInvites();
                UIManager.inst.CloseDlg();
            }
        });
    }

    //拒绝联盟邀请的回掉函数
    private void OnDenyAllianceInviteBtnPressed(int allianceID)
    {
        // Only a successful deny rebuilds the list; a failed request leaves the row in place.
        AllianceManager.Instance.DenyInvitation(allianceID, (ret, data) =>
        {
            if (ret)
            {
                UpdateReceivedInvites();
            }
        });
    }

    //撤销联盟申请的回掉函数
    private void OnRevokeSentApplication(int allianceID)
    {
        AllianceManager.Instance.RevokeApplication(allianceID, (ret, data) =>
        {
            if (ret)
            {
                // The badge is hidden first, and the rebuild that follows turns it back on if
                // applications remain.
                mApplicationsSentPage.mBadge.SetActive(false);
                UpdateSentApplications();
            }
        });
    }
}
