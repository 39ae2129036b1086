/*
 * Lets an alliance admin find players to block, and review or lift existing blocks, on two tab
 * pages of one dialog. Tab 0 is the search page. Typing there enables the search button once the
 * text reaches three characters, and OnSearch sends the query to the server. Each returned entry
 * becomes a row whose block button sends a ban request. Tab 1 lists the locally cached alliance
 * members whose status is -1, and each row's unblock button sends an unban request that rebuilds
 * the list on success. OnOpen attaches the tab handler and OnClose removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceBlockListDlg : Dialog
{
    /// <summary>
    /// Holds the inspector references for the search tab. The rows cloned from mSearchItemPrefab
    /// are tracked in mSearchResultList so that ClearSearchList can destroy them.
    /// </summary>
    [Serializable]
    public class MembersSearchPage
    {
        public UnityEngine.GameObject mSearchItemPrefab;
        public UIInput mSearchInput;
        public UnityEngine.GameObject mNoDataItemPrefab;
        public UILabel mNoDataLabel;
        public UIScrollView mScrollView;
        public UITable mTable;
        
        public UIButton mSearchButton;

        [HideInInspector]
        public List<UnityEngine.GameObject> mSearchResultList = new List<UnityEngine.GameObject>();
    }

    [Serializable]
    public class BlockListPage
    {
        public UnityEngine.GameObject mBlockedMemberItemPrefab;
        public UnityEngine.GameObject mNoDataItemPrefab;
        public UIScrollView mScrollView;
        public UITable mTable;

        /// <summary>
        /// Holds the blocked-member rows that RefreshBlockedMembersList clones, and which it
        /// destroys and clears at the start of each rebuild.
        /// </summary>
        [HideInInspector]
        public List<UnityEngine.GameObject> mSearchResultList = new List<UnityEngine.GameObject>();
    }

    public PageTabsMonitor mTabs;
    public UnityEngine.GameObject mSearchPage;
    public UnityEngine.GameObject mBlockPage;
    public MembersSearchPage mMembersSearchPage = new MembersSearchPage();
    public BlockListPage mMemberBlockListPage = new BlockListPage();

    //------------------------------------------------------------------------
    //                              For Dlg
    //------------------------------------------------------------------------
    public void OnBack()
    {
        OnCancel();
    }

    public void OnCancel()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    /// <summary>
    /// Index 0 selects the search page and index 1 the block list; any other index is ignored.
    /// </summary>
    void OnTabPressed(int index)
    {
        switch (index)
        {
            case 0:
                OnSearchMembersTabPressed();
                break;
            case 1:
                OnBlockedMembersTabPressed();
                break;
        }
    }

    //------------------------------------------------------------------------
    //                              For Search
    //------------------------------------------------------------------------
    void OnSearchMembersTabPressed()
    {
        mSearchPage.SetActive(true);
        mBlockPage.SetActive(false);
    }

    void ClearSearchList()
    {
        foreach (UnityEngine.GameObject item in mMembersSearchPage.mSearchResultList)
        {
            // Destroy only takes effect at the end of the frame, so each row is unparented first
            // to keep it out of the table's next Reposition.
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item);
        }
        mMembersSearchPage.mSearchResultList.Clear();
    }

    public void OnSearchInputChanged()
    {
        string str = mMembersSearchPage.mSearchInput.value;
        // The button is enabled only for three or more characters: "ab" leaves it disabled and
        // "abc" enables it.
        mMembersSearchPage.mSearchButton.isEnabled = str.Length >= 3;
    }
    
    public void OnSearch()
    {
        // Old rows are removed before the request so that repeated searches don't stack results;
        // the new rows are built in AllianceMemberListCallback.
        ClearSearchList();
        
        string str = mMembersSearchPage.mSearchInput.value;

        Hashtable ht = new Hashtable();
        ht["context"] = str;
        ht["type"] = "banned";
        MessageHub.inst.GetPortByAction("Alliance:searchUserByAlliance").SendRequest(ht, AllianceMemberListCallback, true);
    }

    private void AllianceMemberListCallback(bool ret, object data)
    {
        Hashtable hashTable = data as Hashtable;
        
        // A reply with no res key, or whose res is not a list, returns early and leaves the
        // cleared page and the no-data item as they were.
        if (!hashTable.ContainsKey("res"))
            return;

        ArrayList dataList = hashTable["res"] as ArrayList;
        if (dataList == null)
            return;

        foreach (Hashtable res in dataList)
        {
            GameObject searchResultItemClone = Utils.DuplicateGOB(mMembersSearchPage.mSearchItemPrefab);
            AllianceBlockUnblockItem item = searchResultItemClone.GetComponent<AllianceBlockUnblockItem>();

            mMembersSearchPage.mSearchResultList.Add(item.gameObject);
            item.gameObject.SetActive(true);
            item.onBlockBtnPressed += OnBlockMemberPressed;

            // Each field starts from a default (level 1, the others 0 or empty) and is passed by
            // ref to DB.DatabaseTools.UpdateData together with the reply key to read.
            int uid = 0;
            DB.DatabaseTools.UpdateData(res, "uid", ref uid);

            string userName = string.Empty;
            DB.DatabaseTools.UpdateData(res, "name", ref userName);

            int power = 0;
            DB.DatabaseTools.UpdateData(res, "power", ref power);

            int level = 1;
            DB.DatabaseTools.UpdateData(res, "level", ref level);

            int icon = 0;
            DB.DatabaseTools.UpdateData(res, "portrait", ref icon);

            item.SetDetails(uid, userName, icon, power, level);
        }

        mMembersSearchPage.mTable.Reposition();
        mMembersSearchPage.mScrollView.ResetPosition();
        // The no-data item shows only when the server returned an empty list.
        mMembersSearchPage.mNoDataItemPrefab.SetActive(dataList.Count == 0);
        mMembersSearchPage.mNoDataLabel.text = "Nobody matches your search";
    }

    /// <summary>
    /// Sends a ban for the row's uid in the player's own alliance. Unblocking uses the same
    /// Alliance:banByAdmin action with operate set to unban.
    /// </summary>
    void OnBlockMemberPressed(int memberID)
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("alliance_id", PlayerData.inst.allianceId);
        hashTable.Add("banned_uid", memberID);
        hashTable.Add("operate", "ban");

        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(hashTable, OnBanCallback, true);
    }

    /// <summary>
    /// Neither outcome changes the UI here. The block list is rebuilt only when tab 1 is selected
    /// or an unblock succeeds.
    /// </summary>
    void OnBanCallback(bool ret, object data)
    {
        if (!ret)
            return;
    }

    //------------------------------------------------------------------------
    //                              For banList
    //------------------------------------------------------------------------
    public void OnBlockedMembersTabPressed()
    {
        mSearchPage.SetActive(false);
        mBlockPage.SetActive(true);

        RefreshBlockedMembersList();
    }

    /// <summary>
    /// Rebuilds the block list from local data, not from the server. It walks the cached members of
    /// the player's alliance and makes a row for each one whose status is -1, taking name, power
    /// and portrait from DB_User and level from DB_City for that uid. resultCount counts those rows
    /// and decides whether the no-data item shows.
    /// </summary>
    void RefreshBlockedMembersList()
    {
        foreach (UnityEngine.GameObject item in mMemberBlockListPage.mSearchResultList)
        {
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item);
        }
        mMemberBlockListPage.mSearchResultList.Clear();

        int resultCount = 0;
        var curAlliance = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        foreach (var member in curAlliance.members.datas.Values)
        {
            if (member.status == -1)
            {
                GameObject searchResultItemClone = Utils.DuplicateGOB(mMemberBlockListPage.mBlockedMemberItemPrefab);
                AllianceBlockUnblockItem item = searchResultItemClone.GetComponent<AllianceBlockUnblockItem>();

                mMemberBlockListPage.mSearchResultList.Add(item.gameObject);
                item.gameObject.SetActive(true);
                item.onUnblockBtnPressed += OnUnblockMemberPressed;

                // The member uid is narrowed to int, the type that SetDetails and the row
                // callbacks carry.
                int memberID = (int)member.uid;
                DB.UserData userData = DB.DBManager.inst.DB_User.Get(memberID);
                DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(memberID);

                string name = userData.userName;
                int power = (int)userData.power;
                int level = cityData.level;
                int portrait = userData.portrait;

                item.SetDetails(memberID, name, portrait, power, level);
                ++resultCount;
            }
        }

        mMemberBlockListPage.mTable.Reposition();
        mMemberBlockListPage.mScrollView.ResetPosition();
        mMemberBlockListPage.mNoDataItemPrefab.SetActive(resultCount == 0);
    }

    void OnUnblockMemberPressed(int memberID)
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("alliance_id", PlayerData.inst.allianceId);
        hashTable.Add("banned_uid", memberID);
        hashTable.Add("operate", "unban");

        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(hashTable, UnblockMemberCallback, true);
    }

    /// <summary>
    /// On success the list is rebuilt from the local alliance data; on failure the rows stay as
    /// they are.
    /// </summary>
    void UnblockMemberCallback(bool ret, object data)
    {
        if (ret)
        {
            RefreshBlockedMembersList();
        }
    }

    //------------------------------------------------------------------------
    //                              Override.
    //------------------------------------------------------------------------
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // The tab handler is attached before tab 0 is selected and detached in OnClose, so each
        // opening holds a single subscription.
        mTabs.onTabSelected += OnTabPressed;
        mTabs.SetCurrentTab(0, true);

        mMembersSearchPage.mSearchInput.defaultText = I2.Loc.ScriptLocalization.Get("alliance_tap_here_to_search", false);
        // Clearing the input and disabling the button follows OnSearchInputChanged's rule for
        // empty text. ClearSearchList then drops rows left over from the previous opening.
        mMembersSearchPage.mSearchInput.value = string.Empty;
        mMembersSearchPage.mSearchButton.isEnabled = false;
        ClearSearchList();
    }
    
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        mTabs.onTabSelected -= OnTabPressed;
    }
}
