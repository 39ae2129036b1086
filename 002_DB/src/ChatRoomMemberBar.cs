/*
 * Drives one row of a chat room's member list. Setup copies a member and the viewer's own title
 * into Data, then shows or hides the silence, kick, ban, promote and demote buttons and sets their
 * labels from those two values. Each button handler sends a MessageHub request keyed by the
 * member's uid and roomId. Only the silence request updates this row on success; the others leave
 * the display to the next Setup call. Reset wires the Panel fields to child objects by path, and
 * ChatRoomMemberContainer runs it on the template row before cloning it.
 */
using UnityEngine;
using DB;
using UI;

public class ChatRoomMemberBar : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public UISprite onlineState;
        public UITexture playerIcon;
        public UILabel playerName;

        public UIButton BT_Player;

        public UILabel SilenceTitle;
        public UILabel BanTitle;
        
        public UIButton BT_Silence;
        public UIButton BT_Kick;
        public UIButton BT_Ban;

        public UIButton BT_Promote;
        public UIButton BT_Demote;

    }

    [SerializeField] Panel panel;

    // ------------------------------------ Runtime Data ------------------
    public class Data
    {
        public ChatRoomMember member;
        public ChatRoomMember.Title selfTitle;

        public void SetData(Parameter param)
        {
            this.member = param.member;
            this.selfTitle = param.selfTitle;
        }
    }
    Data data = new Data();

    // ---------------------------------------- Show Interface ---------------------
    public class Parameter
    {
        public ChatRoomMember member;      
        public ChatRoomMember.Title selfTitle;
    }

    /// <summary>
    /// Shared scratch object that callers fill and pass to Setup. ChatRoomMemberContainer reuses it
    /// for every row, which works because SetData copies its fields at once.
    /// </summary>
    public static Parameter param = new Parameter();

    public void Setup(Parameter param)
    {
        data.SetData(param);
        
        // Promote and demote are for the owner only. An owner sees demote on an admin and promote
        // on a plain member, so at most one of the two is visible.
        if (data.selfTitle == ChatRoomMember.Title.owner)
        {
            panel.BT_Demote.gameObject.SetActive(data.member.title == ChatRoomMember.Title.admin);
            panel.BT_Promote.gameObject.SetActive(data.member.title == ChatRoomMember.Title.member);
        }
        else
        {
            panel.BT_Demote.gameObject.SetActive(false);
            panel.BT_Promote.gameObject.SetActive(false);
        }

        panel.BT_Silence.gameObject.SetActive(data.selfTitle == ChatRoomMember.Title.owner);
        panel.BT_Kick.gameObject.SetActive(data.selfTitle == ChatRoomMember.Title.owner);
        panel.BT_Ban.gameObject.SetActive(data.selfTitle == ChatRoomMember.Title.owner);

        // The label names the action the next click performs: unsilence when the member is
        // silenced now, silence otherwise.
        if (data.member.status != ChatRoomMember.Status.silence)
        {
            panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_silence_button");
        }
        else
        {
            panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_unsilence_button");
        }

        // A blacklisted member gets only the ban button, relabelled as remove, and OnBanClick
        // turns that into an unban request.
        if (data.member.title == ChatRoomMember.Title.blackList)
        {
            panel.BT_Silence.gameObject.SetActive(false);
            panel.BT_Kick.gameObject.SetActive(false);
            panel.BT_Ban.gameObject.SetActive(true);
            panel.BanTitle.text = Utils.XLAT("chat_uppercase_remove_button");
        }
        else
        {
            // These buttons appear only when the viewer's title compares greater than the
            // member's, which depends on the numeric order of ChatRoomMember.Title. For equal
            // titles, such as two admins, all three stay hidden.
            panel.BT_Silence.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BT_Kick.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BT_Ban.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BanTitle.text = Utils.XLAT("chat_uppercase_ban_button");
        }
        panel.playerName.text = data.member.userName;
        // Resolves the member's portrait id to an icon path and hands it to BuilderFactory to load
        // into the row's texture.
        string portrait = DB.UserData.GetPortraitIconPath(data.member.portrait);
        BuilderFactory.Instance.HandyBuild(panel.playerIcon, portrait, null, true);
    }

    public void OnPlayerClick()
    {
       
    }

    /// <summary>
    /// Picks the request by the stored status: a normal member is silenced, and any other status
    /// sends the unsilence request. On success only the label flips. data.member.status is not
    /// changed here, so the next click follows the member data from the latest Setup.
    /// </summary>
    public void OnSilenceClick()
    {
        if (data.member.status == DB.ChatRoomMember.Status.normal)
        {
            MessageHub.inst.GetPortByAction("Chat:silenceUser").SendRequest
                           (Utils.Hash("s_uid", data.member.uid, "room_id", data.member.roomId),
                               (bool result, object orgSrc) =>
                               {
                                   if (result)
                                   {
                                       panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_unsilence_button");
                                   }
                               }
                           );
        }
        else
        {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest
                           (Utils.Hash("type", "silence", "be_uid", data.member.uid, "room_id", data.member.roomId),
                               (bool result, object orgSrc) =>
                               {
                                   if (result)
                                   {
                                       panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_silence_button");
                                   }
                               }
                           );
        }
        
    }

    /// <summary>
    /// No callback is given, so the row stays as it is until room data changes rebuild the list.
    /// </summary>
    public void OnKickClick()
    {
        MessageHub.inst.GetPortByAction("Chat:kickUser").SendRequest
                       (Utils.Hash("kick_uid", data.member.uid, "room_id", data.member.roomId));
    }

    /// <summary>
    /// Bans a member who is not blacklisted. For one who is, it sends the unUserChat request with
    /// type ban to lift the ban.
    /// </summary>
    public void OnBanClick()
    {
        if (data.member.title != ChatRoomMember.Title.blackList)
        {
            MessageHub.inst.GetPortByAction("Chat:banUser").SendRequest
                          (Utils.Hash("ban_uid", data.member.uid, "room_id", data.member.roomId));
        }
        else
        {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest
                          (Utils.Hash("type", "ban", "be_uid", data.member.uid, "room_id", data.member.roomId));
        }
       
    }

    public void OnPromoteClick()
    {
        MessageHub.inst.GetPortByAction("Chat:promote").SendRequest
                           (Utils.Hash("cmd", "promote", "be_uid", data.member.uid, "room_id", data.member.roomId));
        
    }

    /// <summary>
    /// For a blacklisted member this sends the same unban request as OnBanClick rather than a
    /// demote.
    /// </summary>
    public void OnDemoteClick()
    {
        if (data.member.title != ChatRoomMember.Title.blackList)
        {
            MessageHub.inst.GetPortByAction("Chat:promote").SendRequest
                              (Utils.Hash("cmd", "demote", "be_uid", data.member.uid, "room_id", data.member.roomId));
        }
        else
        {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest
                             (Utils.Hash("type", "ban", "be_uid", data.member.uid, "room_id", data.member.roomId));
        }
    }

    // ---------------------------------------------
    public void Reset()
    {
        // Finds every widget by a fixed child path. transform.Find returns null for a missing
        // child, so a renamed object makes the .gameObject access throw.
        GameObject go;

        go = transform.Find("OnlineStateIcon").gameObject;
        panel.onlineState = go.GetComponent<UISprite>();

        go = transform.Find("PlayerFrame").gameObject;
        panel.BT_Player = go.GetComponent<UIButton>();

        go = transform.Find("PlayerFrame/PlayerIcon").gameObject;
        panel.playerIcon = go.GetComponent<UITexture>();

        go = transform.Find("PlayerName").gameObject;
        panel.playerName = go.GetComponent<UILabel>();

        go = transform.Find("Btn_Silence").gameObject;
        panel.BT_Silence = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Silence/Label").gameObject;
        panel.SilenceTitle = go.GetComponent<UILabel>();

        go = transform.Find("Btn_Kick").gameObject;
        panel.BT_Kick = go.GetComponent<UIButton>();

        go = transform.Find("Btn_Ban").gameObject;
        panel.BT_Ban = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Ban/Label").gameObject;
        panel.BanTitle = go.GetComponent<UILabel>();

        go = transform.Find("Btn_Promote").gameObject;
        panel.BT_Promote = go.GetComponent<UIButton>();

        go = transform.Find("Btn_Demote").gameObject;
        panel.BT_Demote = go.GetComponent<UIButton>();
    }
}
