/*
 * Shows another alliance's details and lets the player join it, apply to it or revoke an
 * application, depending on whether it is private and whether an application is pending. With
 * justView set, it only displays details. The dialog subscribes to invite/apply changes and to
 * accepted-application pushes in OnOpen and unsubscribes in OnClose. Both events lead to a refresh
 * or a close. A failed join sets a flag that Update turns into a detail reload on the next frame.
 * Leader, member and board buttons open the related dialogs for the same alliance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DB;
using I2.Loc;
using UI;

public class AllianceJoinAndApplyDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public AllianceData allianceData;
        public bool justView;
    }

    public AllianceSymbol m_AllianceSymbol;
    public UILabel m_AllianceName;
    public UILabel m_LeaderName;
    public UILabel m_Power;
    public UILabel m_MemberCount;
    public UILabel m_Language;
    public UILabel m_GiftLevel;
    public UILabel m_Message;
    public UILabel m_PowerRequired;
    public UILabel m_LevelRequired;
    public GameObject m_PowerRoot;
    public GameObject m_LevelRoot;
    public UITable m_Table;

    public UIButton m_JoinButton;
    public UIButton m_ApplyButton;
    public UIButton m_CancelButton;
    public GameObject m_AppliedTip;

    AllianceData m_AllianceData;
    bool m_JustView;

    /// <summary>
    /// Set by a failed join. The next Update consumes it and starts a single detail reload.
    /// </summary>
    bool m_NeedReload;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter param = orgParam as Parameter;
        m_AllianceData = param.allianceData;
        m_JustView = param.justView;
        UpdateUI();

        // These subscriptions must be removed in OnClose, as they are below, or the handlers would
        // keep running for a closed dialog.
        DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnAllianceInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply += OnAcceptApply;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnAllianceInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply -= OnAcceptApply;
    }

    /// <summary>
    /// When an application is accepted, this dialog closes.
    /// </summary>
    void OnAcceptApply(object data)
    {
        UIManager.inst.CloseDlg();
    }

    void Update()
    {
        if (m_NeedReload)
        {
            m_NeedReload = false;
            Hashtable param = new Hashtable();
            param["alliance_id"] = m_AllianceData.allianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(param, (bool ret, object data) =>
            {
                // The reply data is not read here. UpdateUI re-reads m_AllianceData.
                UpdateUI();
            });
        }
    }

    void OnAllianceInviteApplyChanged(long uid, long allianceId)
    {
        // Invite/apply changes for other alliances are ignored.
        if (allianceId == m_AllianceData.allianceId)
            UpdateUI();
    }

    void UpdateUI()
    {
        if (m_AllianceData != null)
        {
            m_AllianceSymbol.SetSymbols(m_AllianceData.allianceSymbolCode);
            m_AllianceName.text = string.Format("[{0}] {1}", m_AllianceData.allianceAcronym, m_AllianceData.allianceName);

            String lanText = Language.Instance.GetLanguageName(m_AllianceData.language);
            m_Language.text = ScriptLocalization.Get(lanText);
            m_Power.text = Utils.FormatThousands(m_AllianceData.power.ToString());
            m_MemberCount.text = String.Format("{0}/{1}", m_AllianceData.memberCount, m_AllianceData.memberMax);

            // Gift points are cast to int before they are looked up as a gift level.
            int level = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)m_AllianceData.giftPoints);
            m_GiftLevel.text = level.ToString();

            long creatorId = m_AllianceData.creatorId;
            UserData user = DBManager.inst.DB_User.Get(creatorId);
            if (user != null)
            {
                m_LeaderName.text = user.userName;
            }
            else
            {
                // If the creator's user data is not loaded, the leader label keeps its previous
                // text.
                D.warn("Bad user data.");
            }

            m_Message.text = !String.IsNullOrEmpty(m_AllianceData.publicMessage) ? m_AllianceData.publicMessage : ScriptLocalization.Get("alliance_no_motto_description");
            m_PowerRequired.text = Utils.FormatThousands(m_AllianceData.powerLimit.ToString());
            m_LevelRequired.text = Utils.FormatThousands(m_AllianceData.levelLimit.ToString());

            // View-only mode hides all four action controls and both requirement rows.
            if (m_JustView)
            {
                m_CancelButton.gameObject.SetActive(false);
                m_AppliedTip.gameObject.SetActive(false);
                m_ApplyButton.gameObject.SetActive(false);
                m_JoinButton.gameObject.SetActive(false);

                m_PowerRoot.SetActive(false);
                m_LevelRoot.SetActive(false);
            }
            else
            {
                bool applied = DBManager.inst.DB_AllianceInviteApply.IsApplied(m_AllianceData.allianceId);

                // Private and applied: shows cancel and the applied tip. Private and not applied:
                // shows apply. Public and not applied: shows join. Public and applied: shows none
                // of the four.
                m_CancelButton.gameObject.SetActive(m_AllianceData.isPirvate && applied);
                m_AppliedTip.gameObject.SetActive(m_AllianceData.isPirvate && applied);
                m_ApplyButton.gameObject.SetActive(!applied && m_AllianceData.isPirvate);
                m_JoinButton.gameObject.SetActive(!applied && !m_AllianceData.isPirvate);

                m_PowerRoot.SetActive(!applied && m_AllianceData.powerLimit > 0);
                // A level limit of 1 counts as no requirement. For example, powerLimit 0 and
                // levelLimit 5 on a public, unapplied alliance show Join and only the level row.
                m_LevelRoot.SetActive(!applied && m_AllianceData.levelLimit > 1);
                // Re-lays out the table after rows are shown or hidden. View-only mode skips this
                // call.
                m_Table.Reposition();
            }
        }
        else
        {
            D.warn("Bad alliance data.");
        }
    }

    public void OnJoinClick()
    {
        AllianceManager.Instance.JoinAlliance(m_AllianceData.allianceId, JoinAllianceCallback);
    }

    public void OnApplyClick()
    {
        AllianceManager.Instance.Apply(m_AllianceData.allianceId, ApplyAllianceCallback);
    }

    public void OnCancelClick()
    {
        AllianceManager.Instance.RevokeApplication(m_AllianceData.allianceId, OnRevokeApplication);
    }

    public void OnAllianceMember()
    {
        AllianceOtherMemberDialog.Parameter param = new AllianceOtherMemberDialog.Parameter();
        param.allianceData = m_AllianceData;

        UIManager.inst.OpenDlg("Alliance/AllianceOtherMemberDialog", param, true, true, true);
    }

    public void OnAllianceBoard()
    {
        AllianceBoardDialog.Parameter param = new AllianceBoardDialog.Parameter();
        param.allianceData = m_AllianceData;

        UIManager.inst.OpenDlg("Alliance/AllianceBoardDialog", param, true, true, true);
    }

    public void OnContactLeader()
    {
        long creatorId = m_AllianceData.creatorId;
        UserData user = DBManager.inst.DB_User.Get(creatorId);
        // Mail opens only when the creator's user data is known. Otherwise the click does nothing.
        if (user != null)
        {
            List<string> list = new List<string>();
            list.Add(user.userName);
            UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter()
            {
                recipents = list
            }, true, true, true);
        }
    }

    void OnRevokeApplication(bool ret, object data)
    {
        // Refreshes whether or not the revoke succeeded.
        UpdateUI();
    }

    void JoinAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            UIManager.inst.CloseDlg();

            // After a successful join, the player's allianceId names the joined alliance for the
            // toast.
            AllianceData alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param["Alliance_Name"] = alliance.allianceName;

            ToastData td = ConfigManager.inst.DB_Toast.GetData("toast_alliance_join");
            ToastArgs ta = new ToastArgs(td, param);

            ToastManager.Instance.AddToast("BASIC_TOAST", ta);
        }
        else
        {
            // A failed join triggers a reload of the alliance details so the screen can reflect
            // changed limits or membership.
            m_NeedReload = true;
        }
    }

    void ApplyAllianceCallback(bool ret, object data)
    {
        // On success it opens the application popup and shows a toast. On failure nothing changes.
        if (ret)
        {
            AllianceApplication.Parameter param = new AllianceApplication.Parameter();
            param.allianceId = m_AllianceData.allianceId;
            UIManager.inst.OpenPopup("Alliance/AllianceApplication", param);

            AllianceData alliance = DBManager.inst.DB_Alliance.Get(m_AllianceData.allianceId);

            Dictionary<string, string> param2 = new Dictionary<string, string>();
            param2["Alliance_Name"] = alliance.allianceName;

            ToastData td = ConfigManager.inst.DB_Toast.GetData("toast_alliance_application");
            ToastArgs ta = new ToastArgs(td, param2);

            ToastManager.Instance.AddToast("BASIC_TOAST", ta);
        }
    }
}
