/*
 * Shows a player's teleport invitation. OnShow deserializes the mail's "data" entry into TIData,
 * and Init shows the sender's portrait, name and the mail body. The buttons either compose a reply
 * to the sender or start a teleport.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UI;

public class TeleportInvitePopup : BaseReportPopup
{
    TIData tid;
    public Icon ai;
    public UILabel content;
    void Init()
    {
        ///Copy data from the cached info
        ai.FeedData(new IconData(DB.UserData.GetPortraitIconPath(tid.portrait), new string[] { tid.name }));
        content.text = param.mail.GetBodyString();
    }

    public void OnMailTo()
    {
        System.Collections.Generic.List<string> recipientLst = new System.Collections.Generic.List<string>(1);
        recipientLst.Add(tid.name);
        // Opens the compose dialog with the sender as the sole recipient, then closes every popup,
        // this one included.
        UI.UIManager.inst.OpenDlg("Mail/MailComposeDlg",
            new MailComposeDlg.Parameter()
            {
                recipents = recipientLst
            },
            true, true, true);
        // Force close all popup
        UIManager.inst.CloseAllPopup();
    }

    public void OnTeleportClicked()
    {
        // Clears dialogs and popups first, then uses alliance teleport if one is available and
        // advance teleport otherwise.
        UIManager.inst.CloseDlg();
        UIManager.inst.CloseAllPopup();
        if (TeleportHighlight.HasAllianceTeleport())
        {
            TeleportManager.Instance.OnInviteTeleport(TeleportMode.ALLIANCE_TELEPORT);
        }
        else
        {
            TeleportManager.Instance.OnInviteTeleport(TeleportMode.ADVANCE_TELEPORT);
        }        
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        ///Read the data
        string datastring = Utils.Object2Json(param.hashtable["data"]);
        // The JSON round trip binds the hashtable's fields to TIData by name.
        tid = JsonReader.Deserialize<TIData>(datastring);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public class TIData
    {
        public int k;
        public int x;
        public int y;
        public int portrait;
        public string name;
    }

}
