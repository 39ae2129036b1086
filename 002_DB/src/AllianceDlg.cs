/*
 * Main alliance dialog with three tab pages: overview, members and manage. OnOpen hides every
 * page, resets the remembered tab to -1 and shows the requested tab, then subscribes to alliance
 * pushes and march, rally and invite/apply database events. OnClose removes the same set of
 * handlers. Most events lead to RefreshInfo, which redraws the overview and manage pages; a leave
 * that removes the player, or a disband, closes the dialog instead. The remaining handlers open
 * other alliance dialogs or send server requests.
 */
using System;
using System.Collections.Generic;
using UI;
using System.Collections;

public class AllianceDlg : global::UI.Dialog
{
    public AllianceOverviewPage mOverviewRoot;
    public AllianceMemberPage mMemberRoot;
    public AllianceManagePage mManageRoot;
    /// <summary>
    /// Toggle order matches the page order used in OnTabSelected: 0 overview, 1 members, 2 manage.
    /// </summary>
    public UIToggle[] mTabs;
    public UnityEngine.GameObject m_Badge;

    /// <summary>
    /// Index of the page currently shown, or -1 before any page is shown; it lets OnTabSelected
    /// skip a tab that is already showing.
    /// </summary>
    private int m_SelectedIndex;

    #region UI Controller.
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter param = orgParam as Parameter;
        mOverviewRoot.HidePage();
        mMemberRoot.HidePage();
        mManageRoot.HidePage();
        // The badge starts hidden and is recomputed only by UpdateBadge.
        m_Badge.SetActive(false);
        // Without this reset, reopening the dialog on the same tab as last time would make
        // OnTabSelected return early and leave every page hidden.
        m_SelectedIndex = -1;
        // A null parameter opens tab 0. A given selectedIndex is used directly as an index, so it
        // must be within mTabs; for example, 1 opens the members tab.
        mTabs[param != null ? param.selectedIndex : 0].Set(true);
        // Called directly rather than left to the toggle's change event; if that event also calls
        // it, the m_SelectedIndex check turns the second call into a no-op.
        OnTabSelected();
        RegisterListener();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Must remove exactly what RegisterListener added, or the shared managers keep calling
        // into this closed dialog.
        UnregisterListener();
    }
    #endregion

    /// <summary>
    /// Every line here needs its mirror in UnregisterListener. Leave and disband have their own
    /// handlers; every other alliance push only triggers a refresh.
    /// </summary>
    private void RegisterListener()
    {
        AllianceManager.Instance.onPushJoin += OnServerPushUpdate;
        AllianceManager.Instance.onPushLeave += OnServerPushLeave;
        AllianceManager.Instance.onPushDisban += OnServerDisband;
        AllianceManager.Instance.onPushSetRank += OnServerPushUpdate;
        AllianceManager.Instance.onPushModify += OnServerPushUpdate;
        AllianceManager.Instance.onPushTransferHighlord += OnServerPushUpdate;
        AllianceManager.Instance.onPushLevelUpgrade += OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpRequest += OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpResponse += OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpComplete += OnServerPushUpdate;
        AllianceManager.Instance.onPushEmpowerTempHighlord += OnServerPushUpdate;
        AllianceManager.Instance.onPushRevokeTempHighlord += OnServerPushUpdate;
        AllianceManager.Instance.onPushTempHighlordTimeup += OnServerPushUpdate;
        DB.DBManager.inst.DB_March.onDataCreate += OnWarCreate;
        DB.DBManager.inst.DB_March.onDataRemoved += OnWarRemoved;
        DB.DBManager.inst.DB_March.onDataUpdate += OnWarUpdated;
        DB.DBManager.inst.DB_Rally.onRallyDataCreated += OnWarCreate;
        DB.DBManager.inst.DB_Rally.onRallyDataRemoved += OnWarRemoved;
        DB.DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnInviteApplyChanged;
        // UpdateBadge takes no arguments, so any removal recomputes the badge whichever alliance
        // it concerns.
        DB.DBManager.inst.DB_AllianceInviteApply.onDataRemoved += UpdateBadge;
    }

    private void UnregisterListener()
    {
        AllianceManager.Instance.onPushJoin -= OnServerPushUpdate;
        AllianceManager.Instance.onPushLeave -= OnServerPushLeave;
        AllianceManager.Instance.onPushDisban -= OnServerDisband;
        AllianceManager.Instance.onPushSetRank -= OnServerPushUpdate;
        AllianceManager.Instance.onPushModify -= OnServerPushUpdate;
        AllianceManager.Instance.onPushTransferHighlord -= OnServerPushUpdate;
        AllianceManager.Instance.onPushLevelUpgrade -= OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpRequest -= OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpResponse -= OnServerPushUpdate;
        AllianceManager.Instance.onPushHelpComplete -= OnServerPushUpdate;
        AllianceManager.Instance.onPushEmpowerTempHighlord -= OnServerPushUpdate;
        AllianceManager.Instance.onPushRevokeTempHighlord -= OnServerPushUpdate;
        AllianceManager.Instance.onPushTempHighlordTimeup -= OnServerPushUpdate;
        DB.DBManager.inst.DB_March.onDataCreate -= OnWarCreate;
        DB.DBManager.inst.DB_March.onDataRemoved -= OnWarRemoved;
        DB.DBManager.inst.DB_March.onDataUpdate -= OnWarUpdated;
        DB.DBManager.inst.DB_Rally.onRallyDataCreated -= OnWarCreate;
        DB.DBManager.inst.DB_Rally.onRallyDataRemoved -= OnWarRemoved;
        DB.DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnInviteApplyChanged;
        DB.DBManager.inst.DB_AllianceInviteApply.onDataRemoved -= UpdateBadge;
    }

    /// <summary>
    /// The march or rally id is ignored; any change redraws both pages.
    /// </summary>
    private void OnWarCreate(long id)
    {
        RefreshInfo();
    }

    private void OnWarUpdated(long id)
    {
        RefreshInfo();
    }

    private void OnWarRemoved()
    {
        RefreshInfo();
    }

    private void OnInviteApplyChanged(long uid, long allianceId)
    {
        // Changes to other alliances' invites or applications leave the badge alone.
        if (allianceId == PlayerData.inst.allianceId)
        {
            UpdateBadge();
        }
    }

    private void OnServerPushUpdate(object data)
    {
        RefreshInfo();
    }

    /// <summary>
    /// The badge shows only for a member whose title is 4 or higher, and only while the alliance
    /// has a pending application. A member record that is missing or ranks lower hides it.
    /// </summary>
    private void UpdateBadge()
    {
        DB.AllianceMemberData memData = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
        if (memData != null && memData.title >= 4)
        {
            m_Badge.SetActive(DB.DBManager.inst.DB_AllianceInviteApply.IsApplied(PlayerData.inst.allianceId));
        }
        else
        {
            m_Badge.SetActive(false);
        }
    }

    private void OnServerPushLeave(object data)
    {
        // A destroyed Unity object tests false, so a push that arrives after the dialog is gone
        // does nothing.
        if (gameObject)
        {
            // An allianceId of 0 means the player is no longer in an alliance, so the dialog
            // closes. Any other value means another member left, and the pages refresh.
            if (PlayerData.inst.allianceId == 0)
            {
                this.OnDlgClosePressed();
            }
            else
            {
                RefreshInfo();
            }
        }
    }

    private void OnServerDisband(object data)
    {
        this.OnDlgClosePressed();
    }

    /// <summary>
    /// Returns the index of the first toggle that is on, or -1 when none is.
    /// </summary>
    private int GetSelectedIndex()
    {
        for (int i = 0; i < mTabs.Length; i++)
        {
            if (mTabs[i].value)
                return i;
        }
        return -1;
    }

    #region UI Events.
    public void OnTabSelected()
    {
        int currentIndex = GetSelectedIndex();
        // Reselecting the page already shown does not hide it and show it again.
        if (currentIndex == m_SelectedIndex)
            return;

        switch (currentIndex)
        {
            case 0:
                // The overview page receives UpdateBadge as a callback for it to call.
                mOverviewRoot.ShowPage(UpdateBadge);
                mMemberRoot.HidePage();
                mManageRoot.HidePage();
                break;
            case 1:
                mOverviewRoot.HidePage();
                mMemberRoot.ShowPage();
                mManageRoot.HidePage();
                break;
            case 2:
                mOverviewRoot.HidePage();
                mMemberRoot.HidePage();
                mManageRoot.ShowPage();
                break;
            // An index outside 0 to 2, such as -1 when no toggle is on, changes no page but is
            // still recorded below.
            default:
                break;
        }
        m_SelectedIndex = currentIndex;
    }

    public void OnDlgClosePressed()
    {
        UIManager.inst.CloseDlg();
    }

    public void OnDisbandBtnPressed()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = I2.Loc.ScriptLocalization.Get("alliance_disband_alliance_title", false);
        param.content = I2.Loc.ScriptLocalization.Get("alliance_disband_alliance_description", false);
        param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", false);
        param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", false);
        // Only "yes" proceeds to disband; "no" just closes the message box.
        param.yesCallback = OnDisbanConfirm;
        param.noCallback = null;

        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
    }

    private void OnDisbanConfirm()
    {
        // The name is read before the request so the toast in the callback shows the name the
        // alliance had when the disband was confirmed.
        string name = PlayerData.inst.allianceData.allianceName;
        AllianceManager.Instance.DisbanAlliance(PlayerData.inst.allianceId, (bool ret, object data) =>
        {
            if (ret)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // "Alliance_Name" fills the matching placeholder in the toast text.
                param["Alliance_Name"] = name;
                var toastData = ConfigManager.inst.DB_Toast.GetData("toast_alliance_disband");
                var toast = new ToastArgs(toastData, param);
                ToastManager.Instance.AddToast("BASIC_TOAST", toast);
                // The dialog closes only on success; a failed disband leaves it open.
                OnDlgClosePressed();
            }
        });
    }

    public void OnDonationPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceTechDlg");
    }

    public void OnGiftsPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceGiftsDlg");
    }

    public void OnCityPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceCityDlg");
    }

    public void OnMainShopBtnPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceStore");
    }

    public void OnMailPressed()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        // Member info is fetched first so the member and user tables are current before the
        // recipient list is built. The list runs whatever the request result.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (bool arg1, object arg2) =>
        {
            List<string> userList = new List<string>();
            DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
            DB.AllianceMembersContainer members = allianceData.members;
            foreach (KeyValuePair<long, DB.AllianceMemberData> kvp in members.datas)
            {
                DB.UserData user = DB.DBManager.inst.DB_User.Get(kvp.Value.uid);
                // The sender is left out of the recipients.
                if (user.uid != PlayerData.inst.uid)
                {
                    // Members whose status is -1 are left out. For example, with members A (status
                    // 0), B (status -1) and the player, only A's name is sent.
                    if (kvp.Value.status != -1)
                    {
                        userList.Add(user.userName);
                    }
                }
            }
            PlayerData.inst.mail.SendAllianceMail(PlayerData.inst.allianceId, userList);
        }, true);
    }
    public void OnBoardPressed()
    {
        AllianceBoardDialog.Parameter parameter = new AllianceBoardDialog.Parameter();
        parameter.allianceData = PlayerData.inst.allianceData;
        UIManager.inst.OpenDlg("Alliance/AllianceBoardDialog", parameter);
    }

    public void OnMainHelpBtnPressed()
    {
        AllianceHelpRequestDlg.Parameter param = new AllianceHelpRequestDlg.Parameter();
        param.showBack = true;
        UIManager.inst.OpenDlg("Alliance/AllianceHelpRequestsDlg", param);
    }

    public void OnMainReinforcementsBtnPressed()
    {
        UIManager.inst.OpenDlg("EmbassyDlg");
    }

    public void OnMainWarRallyBtnPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceWarMainDlg");
    }

    public void OnSummaryJoinAllianceBtnPressed()
    {
        this.OnComingSoon();
    }
    private void RefreshInfo()
    {
        // Any exception from either page update is swallowed. If the overview update throws, the
        // manage page is not updated in that call.
        try
        {
            mOverviewRoot.UpdatePage();
            mManageRoot.UpdatePage();
        }
        catch (Exception)
        {
        }
    }

    public void OnComingSoon()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnInviteBtnPressed()
    {
		UIManager.inst.OpenDlg("Alliance/AllianceInviteDialog");
    }

    public void OnLeaveAllianceBtnPressed()
    {
        // Only the alliance creator is refused; any other member may leave.
        DB.AllianceData data = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        // player is not leader, allow leave alliance. 
        if (data.creatorId != PlayerData.inst.uid)
        {
            // The leave dialog is instantiated from its prefab under the UI root, outside
            // UIManager, so this code must destroy it itself.
            LeaveAllianceDlg dlg = NGUITools.AddChild(UnityEngine.GameObject.Find("/UIManager/UI Root"), AssetManager.Instance.HandyLoad("Prefab/UI/Dialogs/Alliance/AllianceLeaveDlg", null) as UnityEngine.GameObject).GetComponent<LeaveAllianceDlg>();
            dlg.Show(data, (bool leftAlliance) =>
            {
                // The leave dialog is destroyed whatever the answer; this dialog closes only when
                // the player actually left.
                UnityEngine.GameObject.Destroy(dlg.gameObject);
                if (leftAlliance)
                    OnDlgClosePressed();
            });
        }
        else
        {
            string content = I2.Loc.ScriptLocalization.Get("toast_alliance_leader_cannot_leave", false);
            UIManager.inst.toast.Show(content);
        }
    }

    public void OnBlockListBtnPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceBlockingDlg");
    }

    public void OnEditNameBtnPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceCustomizeDialog");
    }

    public void OnViewRanksBtnPressed()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceRankPrivilegePopup");
    }

    public void OnDiplomacyBtnPressed()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceDiplomacyDlg");
    }

    public void OnTransferLeadershipBtnPressed()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;

        // Member info is fetched before the transfer dialog opens so that dialog reads current
        // members. It opens whatever the request result.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (bool arg1, object arg2) =>
        {
            UIManager.inst.OpenDlg("Alliance/AllianceTransferLeadershipDlg");
        }, true);
    }

    public void OnDonateRanking()
    {
        UIManager.inst.OpenPopup("AllianceTech/AllianceTechDonateRankPop");
    }

    #endregion

    public void OnUsurpBtnPressed()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = "DISBAN ALLIANCE?";
        param.content = "Are you sure want to disband your alliance?";
        param.yes = "YES";
        param.no = "NO";
        param.yesCallback = OnUsurpConfirm;
        param.noCallback = null;

        AllianceUsurpPopup p = (AllianceUsurpPopup)UIManager.inst.OpenPopup("Alliance/AllianceUsurpPopup", param);
        // The 1000 shown here must stay equal to the price checked in OnUsurpConfirm.
        Utils.SetPriceToLabel(p.goldLabel, 1000);
    }

    private void OnUsurpConfirm()
    {
        // Must match the price shown on the popup in OnUsurpBtnPressed.
        int price = 1000;

        // A player with less than the price gets the not-enough-gold tip and no request is sent.
        if (PlayerData.inst.hostPlayer.Currency < price)
        {
            // show popup
            Utils.ShowNotEnoughGoldTip();
            return;
        }

        MessageHub.inst.GetPortByAction("Alliance:applyForHighlord").SendRequest(new Hashtable(), (bool arg1, object arg2) =>
        {
            // On success OnTabSelected runs again; on failure nothing happens.
            if (arg1)
                OnTabSelected();
        }, true);
    }

    public class Parameter : global::UI.Dialog.DialogParameter
    {
        /// <summary>
        /// Tab index to open: 0 overview, 1 members, 2 manage. Left at 0 by default.
        /// </summary>
        public int selectedIndex;
    }
}
