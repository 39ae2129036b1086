/*
 * Alliance dialog with three tabs: searching for players to invite, invites the alliance has sent,
 * and players asking to join. Each tab's inspector references sit in a nested serializable page
 * class, and each page keeps the rows it spawned so the next rebuild can destroy them. The sent
 * and applicant lists are rebuilt from the local invite/apply database, filtered by status. They
 * are rebuilt when their tab is selected and whenever a server push about applications or invites
 * arrives. OnShow wires the tab monitor and push listeners and OnHide removes them; search results
 * come from a server request started by OnSearch.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UI;
using UnityEngine;

public class AllianceInvitesApplicantsDlg : UI.Dialog
{
    public UIButton mInviteSearchTab = null;
    public UIButton mSentInvitesTab = null;
    public UIButton mApplicantsTab = null;

    public GameObject mInviteSearchRoot = null;
    public GameObject mSentInvitesRoot = null;
    public GameObject mApplicantsRoot = null;

    /// <summary>
    /// Reports tab clicks through onTabSelected with the tab index 0, 1 or 2.
    /// </summary>
    public PageTabsMonitor mPageTabsMonitor = null;

    [Serializable]
    public class InvitesSearchPage
    {
        public GameObject mSearchItemPrefab = null;
        public UIInput mSearchInput = null;
        public UIWidget mContainer = null;
        public UIScrollView mScrollView = null;
        public UIButton mSearchButton = null;
        public UITable mTable = null;
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    [Serializable]
    public class SentInvitesPage
    {
        public GameObject mSentInviteItemPrefab = null;
        public GameObject mNoDataItemPrefab = null;
        public UIWidget mContainer = null;
        public UIScrollView mScrollView = null;
        public UITable mTable = null;
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    [Serializable]
    public class ApplicantsPage
    {
        public GameObject mApplicantItemPrefab = null;
        public GameObject mNoDataItemPrefab = null;
        public UIWidget mContainer = null;
        public UIScrollView mScrollView = null;
        /// <summary>
        /// Badge showing the number of pending applicants; it is updated even while another tab is
        /// open.
        /// </summary>
        public GameObject mBadge = null;
        public UITable mTable = null;
        /// <summary>
        /// Holds the applicant rows built by UpdateApplicants.
        /// </summary>
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    public InvitesSearchPage mInvitesSearchPage = new InvitesSearchPage();
    public SentInvitesPage mSentInvitesPage = new SentInvitesPage();
    public ApplicantsPage mApplicantsPage = new ApplicantsPage();

    private void RegisterListener()
    {
        // All five pushes go to the same handler, which rebuilds both lists; UnregisterListener
        // must remove the same five actions.
        MessageHub.inst.GetPortByAction("apply_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("join_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("revoke_apply_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("accept_alliance_invite").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("deny_alliance_invite").AddEvent(OnChangedPushEvent);
    }

    private void UnregisterListener()
    {
        MessageHub.inst.GetPortByAction("apply_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("join_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("revoke_apply_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("accept_alliance_invite").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("deny_alliance_invite").RemoveEvent(OnChangedPushEvent);
    }

    /// <summary>
    /// The payload is ignored; the local database is read again instead.
    /// </summary>
    private void OnChangedPushEvent(object data)
    {
        Refresh();
    }

    private void Refresh()
    {
        UpdateSentInvitations();
        UpdateApplicants();
    }

    private void OnTabSelected(int selectedTab)
    {
        switch (selectedTab)
        {
            // The search tab keeps its current results; only the other two tabs rebuild their
            // lists on selection.
            case 0:
                mInviteSearchRoot.SetActive(true);
                mSentInvitesRoot.SetActive(false);
                mApplicantsRoot.SetActive(false);
                break;
            case 1:
                mInviteSearchRoot.SetActive(false);
                mSentInvitesRoot.SetActive(true);
                mApplicantsRoot.SetActive(false);
                UpdateSentInvitations();
                break;
            case 2:
                mInviteSearchRoot.SetActive(false);
                mSentInvitesRoot.SetActive(false);
                mApplicantsRoot.SetActive(true);
                UpdateApplicants();
                break;
            default:
                break;
        }
    }

    private void ResetSearchPage()
    {
        // Clears any previous query and its rows, and disables search until at least three
        // characters are typed again.
        mInvitesSearchPage.mSearchInput.defaultText = "TAP HERE TO SEARCH";
        mInvitesSearchPage.mSearchInput.value = string.Empty;
        mInvitesSearchPage.mSearchButton.isEnabled = false;

        foreach (GameObject go in mInvitesSearchPage.mSearchResultList)
        {
            GameObject.Destroy(go);
        }
        mInvitesSearchPage.mSearchResultList.Clear();
    }

    public void OnSearchInputChanged()
    {
        string input = mInvitesSearchPage.mSearchInput.value;
        // Fewer than three characters keep the search button disabled, so "ab" cannot be sent but
        // "abc" can.
        if (input.Length >= 3)
            mInvitesSearchPage.mSearchButton.isEnabled = true;
        else
            mInvitesSearchPage.mSearchButton.isEnabled = false;
    }

    public void OnSearch()
    {
        foreach (GameObject go in mInvitesSearchPage.mSearchResultList)
        {
            // Rows are detached so they leave the table at once, since Unity's Destroy runs only
            // at the end of the frame.
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mInvitesSearchPage.mSearchResultList.Clear();

        Hashtable postData = new Hashtable();
        postData.Add("context", mInvitesSearchPage.mSearchInput.value);
        // Results arrive in AllianceMemberListCallback.
        MessageHub.inst.GetPortByAction("Alliance:searchUserByAlliance").SendRequest(postData, AllianceMemberListCallback, true);
    }

    private void AllianceMemberListCallback(bool ret, object data)
    {
        // The success flag is not checked; a reply whose data is not an ArrayList adds no rows and
        // leaves the table untouched.
        ArrayList qList = data as ArrayList;
        if (qList == null)
            return;
        for (int i = 0; i < qList.Count; i++)
        {
            Hashtable hash = qList[i] as Hashtable;

            GameObject obj = Utils.DuplicateGOB(mInvitesSearchPage.mSearchItemPrefab);
            AllianceInviteSearchPanel item = obj.GetComponent<AllianceInviteSearchPanel>();
            mInvitesSearchPage.mSearchResultList.Add(item.gameObject);
            item.gameObject.SetActive(true);

            // A successful invite from any row refreshes both the sent and applicant lists.
            item.onInviteSucceed += OnInviteSucceed;

            // Each field starts at a default and is passed by reference with its key to
            // UpdateData; level starts at 1, the others at 0 or empty.
            int memberId = 0;
            DB.DatabaseTools.UpdateData(hash, "uid", ref memberId);

            string name = string.Empty;
            DB.DatabaseTools.UpdateData(hash, "name", ref name);

            int power = 0;
            DB.DatabaseTools.UpdateData(hash, "power", ref power);

            int level = 1;
            DB.DatabaseTools.UpdateData(hash, "level", ref level);

            int portrait = 0;
            DB.DatabaseTools.UpdateData(hash, "portrait", ref portrait);
            item.SetDetails(memberId, name, power, level, portrait);
        }

        mInvitesSearchPage.mTable.Reposition();
        mInvitesSearchPage.mScrollView.ResetPosition();
    }

    private void OnInviteSucceed()
    {
        Refresh();
    }

    private void UpdateSentInvitations()
    {
        foreach (GameObject go in mSentInvitesPage.mSearchResultList)
        {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mSentInvitesPage.mSearchResultList.Clear();

        // The alliance's invitations: its records with the inviting status.
        List<DB.AllianceInvitedApplyData> applyList = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByAllianceId(PlayerData.inst.allianceId);
        // Counts the rows built; the count drives the no-data placeholder after layout.
        int itemCount = 0;
        foreach (DB.AllianceInvitedApplyData apply in applyList)
        {
            if (apply.status == DB.AllianceInvitedApplyData.Status.inviting)
            {
                GameObject obj = Utils.DuplicateGOB(mSentInvitesPage.mSentInviteItemPrefab);
                AllianceInvitesRevokePanel item = obj.GetComponent<AllianceInvitesRevokePanel>();
                mSentInvitesPage.mSearchResultList.Add(item.gameObject);
                item.gameObject.SetActive(true);

                // When a revoke request returns, the sent list is rebuilt from the database.
                item.onRevoke += OnRevoke;

                item.SetDetails(apply);

                ++itemCount;
            }
        }
        mSentInvitesPage.mTable.Reposition();
        mSentInvitesPage.mScrollView.ResetPosition();
        mSentInvitesPage.mNoDataItemPrefab.SetActive(itemCount == 0);
    }

    private void OnRevoke()
    {
        UpdateSentInvitations();
    }

    private void UpdateApplicants()
    {
        foreach (GameObject go in mApplicantsPage.mSearchResultList)
        {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mApplicantsPage.mSearchResultList.Clear();

        List<DB.AllianceInvitedApplyData> applyList = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByAllianceId(PlayerData.inst.allianceId);
        int itemCount = 0;
        foreach (DB.AllianceInvitedApplyData apply in applyList)
        {
            // Only records still asking to join become applicant rows; each row's accept or deny
            // rebuilds this list.
            if (apply.status == DB.AllianceInvitedApplyData.Status.asking)
            {
                GameObject obj = Utils.DuplicateGOB(mApplicantsPage.mApplicantItemPrefab);
                AllianceApplicantsPanel item = obj.GetComponent<AllianceApplicantsPanel>();
                mApplicantsPage.mSearchResultList.Add(item.gameObject);
                item.gameObject.SetActive(true);

                item.onAccept += OnAccept;
                item.onDeny += OnDeny;

                item.SetDetails(apply);

                ++itemCount;
            }
        }
        mApplicantsPage.mTable.Reposition();
        mApplicantsPage.mScrollView.ResetPosition();
        mApplicantsPage.mNoDataItemPrefab.SetActive(itemCount == 0);
        // The badge hides at zero and otherwise passes the count to its LabelBinder, so three
        // pending applications give 3.
        mApplicantsPage.mBadge.SetActive(itemCount > 0);
        mApplicantsPage.mBadge.GetComponent<LabelBinder>().SetLabels(itemCount);
    }

    private void OnAccept()
    {
        UpdateApplicants();
    }

    private void OnDeny()
    {
        UpdateApplicants();
    }

    public void OnDlgClosePressed()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        mPageTabsMonitor.onTabSelected += OnTabSelected;
        // Starts on the search tab each time the dialog is shown.
        mPageTabsMonitor.SetCurrentTab(0, true);
        ResetSearchPage();
        // Applicants are built up front, so the badge is current before their tab is opened.
        UpdateApplicants();
        // Listeners are added last, after the initial lists exist.
        RegisterListener();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Undoes the subscriptions made in OnShow; spawned rows stay until the next rebuild.
        mPageTabsMonitor.onTabSelected -= OnTabSelected;
        UnregisterListener();
    }
}
