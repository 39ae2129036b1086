/*
 * Shows the action menu for the player who wrote a board comment: view profile, mail, invite, kick
 * and ban. UpdateUI decides which buttons are visible by comparing the local player's alliance
 * title with the target's. Resize then lays out the grid and fits the frame around it. Each action
 * closes the popup first, then opens the next dialog or sends its request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DB;
using UI;

/// <summary>
/// Lets Update run in the editor, so ticking m_ResizeNow in the inspector re-runs the layout.
/// </summary>
[ExecuteInEditMode]
public class AllianceBoardMenuPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public AllianceBoardPayload payload;
    }

    /// <summary>
    /// Inspector switch: Update clears it and calls Resize once.
    /// </summary>
    public bool m_ResizeNow;
    public UIGrid m_Grid;
    public UISprite m_Frame;

    public UILabel m_PlayerName;
    public UIButton m_Invite;
    public UIButton m_View;
    public UIButton m_Mail;
    public UIButton m_Block;
    public UIButton m_Kick;

    Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        m_Parameter = orgParam as Parameter;

        UpdateUI();
    }

    void UpdateUI()
    {
        m_PlayerName.text = m_Parameter.payload.name;

        long selfUid = PlayerData.inst.uid;
        long uid = m_Parameter.payload.uid;

        // Both titles stay 0 when the local player has no alliance, or when either player is not
        // in the local player's member list.
        int selfAllianceTitle = 0;
        int allianceTitle = 0;
        if (PlayerData.inst.allianceData != null)
        {
            AllianceMemberData member = PlayerData.inst.allianceData.members.Get(uid);
            if (member != null)
                allianceTitle = member.title;

            AllianceMemberData self = PlayerData.inst.allianceData.members.Get(selfUid);
            if (self != null)
                selfAllianceTitle = self.title;
        }
        m_Invite.gameObject.SetActive(AllianceUtilities.CanInvite(selfUid, selfAllianceTitle, uid, allianceTitle));
        // The block button is always hidden here, so OnBlockLord cannot be reached through this
        // menu.
        m_Block.gameObject.SetActive(false);
        m_Kick.gameObject.SetActive(AllianceUtilities.CanKick(selfUid, selfAllianceTitle, uid, allianceTitle));
        // Runs after the visibility changes so that hidden buttons leave no gaps in the grid.
        Resize();
    }

    void Update()
    {
        if (m_ResizeNow)
        {
            m_ResizeNow = false;
            Resize();
        }
    }

    void Resize()
    {
        m_Grid.Reposition();

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_Grid.transform);
        // The frame is 200 units taller than the grid's content. For example, bounds from -150 to
        // 30 give a height of 180 + 200 = 380.
        m_Frame.height = (int)(bounds.max.y - bounds.min.y + 200);
    }


    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnInviteAlliance()
    {
        OnClosePressed();

        AllianceInviteConfirmPopup.Parameter param = new AllianceInviteConfirmPopup.Parameter();
        param.uid = m_Parameter.payload.uid;
        UIManager.inst.OpenPopup("Alliance/AllianceInviteConfirmPopup", param);
    }
    public void OnViewLord()
    {
        OnClosePressed();
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
        {
            uid = m_Parameter.payload.uid
        }, true, true, true);
    }
    public void OnSendMail()
    {
        OnClosePressed();

        List<string> list = new List<string>();
        // The mail recipient is the commenter's name, not their uid.
        list.Add(m_Parameter.payload.name);
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter()
        {
            recipents = list
        }, true, true, true);
    }

    public void OnBlockLord()
    {
        OnClosePressed();

        Hashtable param = new Hashtable();
        param.Add("alliance_id", PlayerData.inst.allianceId);
        param.Add("banned_uid", m_Parameter.payload.uid);
        param.Add("operate", "ban");
        // The request is sent with no callback, so success or failure has no effect on the UI
        // here.
        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(param, (Action<bool, object>)null);
    }

    public void OnKickOut()
    {
        OnClosePressed();

        AllianceManager.Instance.Kick(m_Parameter.payload.uid);
    }
}
