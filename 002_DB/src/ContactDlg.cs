/*
 * Runs the contacts dialog, which stacks four expandable sections: friends, player search and
 * invite, received invites, and blocked users. Each section is a serializable inner panel that
 * keeps a growing pool of rows cloned from a template, fills the first N rows from the contacts
 * table and hides the rest. OpenDialog refreshes from cached data, then asks the server to load
 * contacts and refreshes again on success. While the object is enabled it listens for
 * contact-table and online-status events, so contact changes rebuild all four sections through
 * RefreshPanel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

/// <summary>
/// Contact dlg
/// </summary>
public class ContactDlg : Dialog
{
    // Cache the hub post for searching user.
    private HubPort searchHub;

    [System.Serializable]
    protected class Panel
    {
        public UIScrollView scorllView;

        public UITable listTable;

        public ContactManagerContactPopup contactManager;
    }
    [SerializeField]
    Panel panel;


    [System.Serializable]
    protected class ContactPanel
    {
        /// <summary>
        /// Needed because a nested class has no implicit reference to an outer instance. Friend-row
        /// clicks reach the manage popup through this reference.
        /// </summary>
        public ContactDlg contactDlg;
        // The scroll views contents
        public Transform contactList;
        public ContactExpendTool listExpander;
        public UITable listTable;
        /// <summary>
        /// Template row that is cloned for each friend slot. Its widget height sets both the row
        /// spacing and the expand area size.
        /// </summary>
        public ContactDetailBar detailBarOrg;

        /// <summary>
        /// The pool only grows. Rows beyond the current friend count are hidden rather than
        /// destroyed, so after a refresh row i shows friends[i].
        /// </summary>
        private List<ContactDetailBar> contactBarList = new List<ContactDetailBar>();
        public UILabel contactNumber;

        public void RefreshList()
        {
            List<long> contactData = DBManager.inst.DB_Contacts.friends;
            // Setup the list model.
            if (contactBarList.Count < contactData.Count)
            {
                // Row positions come from the template height. With height 80, row 0 is centered
                // at y -40 and row 3 at y -280: half a row down plus one height for each earlier
                // row.
                int height = detailBarOrg.GetComponent<UIWidget>().height;
                for (int i = contactBarList.Count; i < contactData.Count; ++i)
                {
                    GameObject template = NGUITools.AddChild(listTable.gameObject, detailBarOrg.gameObject);
                    template.SetActive(true);
                    template.name = string.Format("contact_{0}", 100 + i);
                    template.transform.localPosition = new Vector3(0, (-(height >> 1) - height * i), 0);

                    ContactDetailBar bar = template.GetComponent<ContactDetailBar>();
                    // Rows only raise a uid, and this panel turns that into opening the manage
                    // popup.
                    bar.onBarClick = OnContactDetailClick;

                    contactBarList.Add(bar);
                }
            }

            // Refresh the widgets.
            for (int i = 0; i < contactData.Count; ++i)
            {
                contactBarList[i].gameObject.SetActive(true);
                // The status manager reports false for any uid it has not recorded, so such
                // friends show as offline.
                contactBarList[i].Setup(contactData[i], PlayerData.inst.onlineFriendsManager.IsUserOnline(contactData[i]));
            }
            // Hide no used widgets.
            for (int i = contactData.Count; i < contactBarList.Count; ++i)
            {
                contactBarList[i].gameObject.SetActive(false);
            }
            // An empty list disables the expand button.
            listExpander.isExpandEnable = contactData.Count > 0;

            contactNumber.text = string.Format("({0}/{1})", contactData.Count, contactData.Count);
            // The area is sized to the visible rows. ResetExpandArea also collapses the section,
            // so every refresh closes it.
            listExpander.ResetExpandArea(contactData.Count * detailBarOrg.GetComponent<UIWidget>().height);
        }

        private void OnContactDetailClick(long uid)
        {
            contactDlg.ShowContactManager(uid);
        }

        /// <summary>
        /// Recolors the visible rows in place without rebuilding them. Hidden pool rows still hold
        /// old uids and are skipped.
        /// </summary>
        public void FreshOnlineStatues()
        {
            for (int i = 0; i < contactBarList.Count; ++i)
            {
                if (contactBarList[i].gameObject.activeSelf)
                {
                    contactBarList[i].isOnline = PlayerData.inst.onlineFriendsManager.IsUserOnline(contactBarList[i].uid);
                }
            }
        }

        /// <summary>
        /// Same as FreshOnlineStatues but for one uid. The whole pool is still scanned because it
        /// is not indexed by uid.
        /// </summary>
        public void FreshOnlineStatue(long uid)
        {
            for (int i = 0; i < contactBarList.Count; ++i)
            {
                if (contactBarList[i].gameObject.activeSelf && contactBarList[i].uid == uid)
                {
                    contactBarList[i].isOnline = PlayerData.inst.onlineFriendsManager.IsUserOnline(contactBarList[i].uid);
                }
            }
        }
    }
    [SerializeField]
    ContactPanel contactPanel;


    [System.Serializable]
    protected class InvitePanel
    {
        public Transform inviteList;
        public ContactExpendTool inviteExpander;
        public UITable listTable;
        public ContactInviteBar detailBarOrg;
        public UIInput input;
        public UIButton BT_search;

        public UIWidget SearchContainer;
        public UIWidget noResultContainer;

        public bool searchEnable
        {
            set
            {
                BT_search.isEnabled = value;
            }
        }
        private List<ContactInviteBar> inviteBarList = new List<ContactInviteBar>();

        /// <summary>
        /// Search needs at least three characters. For example, "ab" disables the button and "abc"
        /// enables it.
        /// </summary>
        public void FreshSearchButtonState()
        {
            bool reslut = true;
            if (input.value.Length < 3) { reslut = false; }
            BT_search.isEnabled = reslut;
        }

        /// <summary>
        /// A failed request changes nothing. A reply that parses as a list shows up to the
        /// configured limit of rows, growing the pool as needed. An empty list or an unparseable
        /// reply hides all rows and shows the no-result container. Every handled reply resizes the
        /// expand area and opens the section.
        /// </summary>
        public void SearchUserCallback(bool result, object orgData)
        {
            if (result == false)
            {
                return;
            }
            System.Collections.ArrayList data;
            if(DatabaseTools.CheckAndParseOrgData(orgData, out data))
            {
                // This config value caps both how many rows are created and how many are filled.
                int resultNumber = (int)ConfigManager.inst.DB_GameConfig.GetData("contact_search_limit_value").Value;
                if (inviteBarList.Count < data.Count)
                {
                    int height = detailBarOrg.GetComponent<UIWidget>().height;
                    // Pool growth stops at the limit. For example, limit 5 with 8 results and an
                    // empty pool creates rows 0 to 4 only.
                    for (int i = inviteBarList.Count; i < data.Count && i < resultNumber; ++i)
                    {
                        GameObject template = NGUITools.AddChild(listTable.gameObject, detailBarOrg.gameObject);
                        template.SetActive(true);
                        template.name = string.Format("invited_{0}", 100 + i);
                        template.transform.localPosition = new Vector3(0, -(height >> 1) - height * i, 0);

                        inviteBarList.Add(template.GetComponent<ContactInviteBar>());
                    }
                    listTable.repositionNow = true;
                }
                if (data.Count > 0)
                {
                    for (int i = 0; i < data.Count && i < resultNumber; ++i)
                    {
                        // Each result is a hashtable with uid, name and icon entries. The uid and
                        // icon are parsed from their string form, so a non-numeric value throws.
                        var userInfo = data[i] as System.Collections.Hashtable;
                        inviteBarList[i].gameObject.SetActive(true);
                        inviteBarList[i].Setup(
                            long.Parse(userInfo["uid"].ToString()),
                            userInfo["name"].ToString(),
                            userInfo["icon"].ToString());
                        // A reused row may have had inviting turned off by an earlier invite, so
                        // it is turned back on.
                        inviteBarList[i].invitedEnable = true;
                    }
                    for (int i = data.Count; i < inviteBarList.Count; ++i)
                    {
                        inviteBarList[i].gameObject.SetActive(false);
                    }
                    noResultContainer.gameObject.SetActive(false);
                    // Search bar height plus the shown rows, with the row count capped at the
                    // limit. For example, bar 60, row 80, 8 results and limit 5 give 60 + 400 =
                    // 460.
                    inviteExpander.ResetExpandArea(SearchContainer.height + (data.Count < resultNumber ? data.Count : resultNumber) * detailBarOrg.GetComponent<UIWidget>().height);
                    inviteExpander.isExpanded = true;
                }
                else
                {
                    for (int i = 0; i < inviteBarList.Count; ++i)
                    {
                        inviteBarList[i].gameObject.SetActive(false);
                    }
                    noResultContainer.gameObject.SetActive(true);
                    inviteExpander.ResetExpandArea(SearchContainer.height + noResultContainer.height);
                    inviteExpander.isExpanded = true;
                }
            }
            else
            {
                for (int i = 0; i < inviteBarList.Count; ++i)
                {
                    inviteBarList[i].gameObject.SetActive(false);
                }
                noResultContainer.gameObject.SetActive(false);
                noResultContainer.gameObject.SetActive(true);
                inviteExpander.ResetExpandArea(SearchContainer.height + noResultContainer.height);
                inviteExpander.isExpanded = true;
            }

        }

        /// <summary>
        /// Runs on every panel refresh. It clears the search text and the no-result message, and
        /// the empty input then disables the search button. Existing result rows are left as they
        /// are.
        /// </summary>
        public void RefreshList()
        {
            noResultContainer.gameObject.SetActive(false);
            input.value = string.Empty;
            FreshSearchButtonState();
        }
    }
    [SerializeField]
    InvitePanel invitePanel;


    [System.Serializable]
    protected class PendingInvitePanel
    {
        public Transform pendingInviteList;
        public ContactExpendTool pendingInviteExpander;

        public UITable listTable;
        public ContactPendingBar detailBarOrg;

        public UILabel pendingNumber;

        private List<ContactPendingBar> pendingBarList = new List<ContactPendingBar>();

        public void RefreshList()
        {
            // The count label shows, for example, "(2)" for two received invites.
            List<long> invitedData = DBManager.inst.DB_Contacts.beInvited;

            pendingNumber.text = string.Format("({0})", invitedData.Count);

            // Setup the list model.
            if (invitedData.Count > 0)
            {
                pendingInviteExpander.isExpandEnable = true;
                 
                if (invitedData.Count > pendingBarList.Count)
                {
                    int height = detailBarOrg.GetComponent<UIWidget>().height;
                    for (int i = pendingBarList.Count; i < invitedData.Count; ++i)
                    {
                        GameObject template = NGUITools.AddChild(listTable.gameObject, detailBarOrg.gameObject);
                        template.SetActive(true);
                        template.name = string.Format("pending_{0}", 100 + i);
                        template.transform.localPosition = new Vector3(0, (-(height >> 1) - height * i), 0);
                        pendingBarList.Add(template.GetComponent<ContactPendingBar>());
                    }
                }
                // Refresh the widgets.
                for (int i = 0; i < invitedData.Count; ++i)
                {
                    pendingBarList[i].gameObject.SetActive(true);
                    pendingBarList[i].Setup(invitedData[i]);
                }
                for (int i = invitedData.Count; i < pendingBarList.Count; ++i)
                {
                    pendingBarList[i].gameObject.SetActive(false);
                }
                // Height is the row count times the template height. With no entries it drops to
                // zero and expansion is disabled.
                pendingInviteExpander.ResetExpandArea(invitedData.Count * detailBarOrg.GetComponent<UIWidget>().height);
            }
            else
            {
                pendingInviteExpander.isExpandEnable = false;

                for (int i = 0; i < pendingBarList.Count; ++i)
                {
                    pendingBarList[i].gameObject.SetActive(false);
                }
                pendingInviteExpander.ResetExpandArea(0);
            }
        }
    }
    [SerializeField]
    PendingInvitePanel pendingInvitedPanl;



    [System.Serializable]
    protected class BlockPanel
    {
        public Transform blockList;
        public ContactExpendTool blockExpander;

        public UITable listTable;
        public ContactBlockBar detailBarOrg;

        public UILabel blockNumber;

        private List<ContactBlockBar> blockBarList = new List<ContactBlockBar>();

        public void RefreshList()
        {
            // Mirrors the pending panel over the blocking list, with the same grow, fill and hide
            // steps.
            List<long> blockData = DBManager.inst.DB_Contacts.blocking;

            blockNumber.text = string.Format("({0})", blockData.Count);

            // Setup the list model.
            if (blockData.Count > 0)
            {
                blockExpander.isExpandEnable = true;

                if (blockData.Count > blockBarList.Count)
                {
                    int height = detailBarOrg.GetComponent<UIWidget>().height;
                    for (int i = blockBarList.Count; i < blockData.Count; ++i)
                    {
                        GameObject template = NGUITools.AddChild(listTable.gameObject, detailBarOrg.gameObject);
                        template.SetActive(true);
                        template.name = string.Format("pending_{0}", 100 + i);
                        template.transform.localPosition = new Vector3(0, (-(height >> 1) - height * i), 0);
                        blockBarList.Add(template.GetComponent<ContactBlockBar>());
                    }
                }
                // Refresh the widgets.
                for (int i = 0; i < blockData.Count; ++i)
                {
                    blockBarList[i].gameObject.SetActive(true);
                    blockBarList[i].Setup(blockData[i]);
                }
                for (int i = blockData.Count; i < blockBarList.Count; ++i)
                {
                    blockBarList[i].gameObject.SetActive(false);
                }
                blockExpander.ResetExpandArea(blockData.Count * detailBarOrg.GetComponent<UIWidget>().height);
            }
            else
            {
                blockExpander.isExpandEnable = false;

                for (int i = 0; i < blockBarList.Count; ++i)
                {
                    blockBarList[i].gameObject.SetActive(false);
                }
                blockExpander.ResetExpandArea(0);
            }
        }
    }
    [SerializeField]
    BlockPanel blockPanel;



    /// <summary>
    /// Sections are filled from cached data at once. The dialog is made visible only after the load
    /// request succeeds, and a second refresh follows. A failed request leaves the active state
    /// unchanged.
    /// </summary>
    public void OpenDialog(System.Collections.Hashtable param = null)
    {
        RefreshPanel();

        RequestManager.inst.SendRequest("Player:loadContacts", 
            Utils.Hash("uid", PlayerData.inst.uid),
            delegate (bool result, object orgData)
            {
                if (result == true)
                {
                    ShowDialog();
                    RefreshPanel();
                }
            }, 
            true);
    }

    public void ShowDialog()
    {
        this.gameObject.SetActive(true);
    }

    public void CloseDialog()
    {
        this.gameObject.SetActive(false);
    }

    public void OnCloseButtonClick()
    {
        CloseDialog();
    }


    /// <summary>
    /// Handlers are attached only while the object is active, and OnDisable removes the same three
    /// handlers.
    /// </summary>
    public void OnEnable()
    {
        DB.DBManager.inst.DB_Contacts.onDataChanged += OnDatachanged;
        DB.DBManager.inst.DB_Contacts.onDataRemoved += OnDataRemoved;
        PlayerData.inst.onlineFriendsManager.onOnlineFriendStatuesChanged += OnOnlineStatuesChanged;
    }
    public void OnDisable()
    {
        DB.DBManager.inst.DB_Contacts.onDataChanged -= OnDatachanged;
        DB.DBManager.inst.DB_Contacts.onDataRemoved -= OnDataRemoved;
        PlayerData.inst.onlineFriendsManager.onOnlineFriendStatuesChanged -= OnOnlineStatuesChanged;
    }


    /// <summary>
    /// Any change rebuilds every section; the uid is not used.
    /// </summary>
    public void OnDatachanged(long uid)
    {
        RefreshPanel();
    }
    public void OnDataRemoved()
    {
        RefreshPanel();
    }

    /// <summary>
    /// After refreshing the sections in order, it marks the outer table for repositioning so the
    /// resized sections restack. The scroll view is reset only while the search section is closed,
    /// so an open search keeps its scroll position.
    /// </summary>
    public void RefreshPanel()
    {
        contactPanel.RefreshList();
        invitePanel.RefreshList();
        pendingInvitedPanl.RefreshList();
        blockPanel.RefreshList();
        panel.listTable.repositionNow = true;
        if(invitePanel.inviteExpander.isExpanded == false)
        {
            panel.scorllView.ResetPosition();
        }
    }





    // Respon to the UIinput of search.

    public void OnSearchValueChanged()
    {
        invitePanel.FreshSearchButtonState();
    }

    /// <summary>
    /// The hub port is looked up once and then reused. The request sends the input text as name and
    /// the search limit as offset, and the reply goes to the invite panel's callback.
    /// </summary>
    public void OnSearchUserClick()
    {
        if(searchHub == null)
        {
            searchHub = MessageHub.inst.GetPortByAction("Player:searchUser");
        }
        searchHub.SendRequest(Utils.Hash("name", invitePanel.input.value, "offset", ConfigManager.inst.DB_GameConfig.GetData("contact_search_limit_value").Value), invitePanel.SearchUserCallback);
    }

    /// <summary>
    /// Status events only recolor friend rows.
    /// </summary>
    public void OnOnlineStatuesChanged()
    {
        contactPanel.FreshOnlineStatues();
    }

    public void ShowContactManager(long uid)
    {
        panel.contactManager.Show(uid);
    }
}
