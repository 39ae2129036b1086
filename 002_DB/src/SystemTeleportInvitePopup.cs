/*
 * Shows a system invitation to teleport toward an alliance. OnShow deserializes the mail's "data"
 * entry, and UpdateUI fills the body text, alliance symbol and name. Update runs every frame to
 * show the symbol only while this popup is on top and to keep the teleport button's enabled state
 * current.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;
using UI;

public class SystemTeleportInvitePopup : BaseReportPopup
{
    SystemTeleportInviteData m_SystemTeleportInviteData;
    public UILabel m_Content;
    public UILabel m_AllianceName;
    public AllianceSymbol m_AllianceSymbol;
    public UIButton m_TeleportButton;

    public void OnTeleportClicked()
    {
        // Closes the open dialog and all popups before starting the teleport. Alliance teleport is
        // chosen when TeleportHighlight reports one available, and advance teleport otherwise.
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
    private void UpdateUI()
    {
        m_Content.text = maildata.GetBodyString();
        m_AllianceSymbol.SetSymbols(this.m_SystemTeleportInviteData.symbol_code);
        // The name reads as (ACR)Name, with empty parentheses when acronym is null.
        m_AllianceName.text = string.Format("({0}){1}", this.m_SystemTeleportInviteData.acronym, this.m_SystemTeleportInviteData.name);
        UpdateButton();
    }
    private void UpdateButton()
    {
        long selfAllianceId = PlayerData.inst.allianceId;
        // Enabled only when the player belongs to an alliance (id not 0) and it is the inviting
        // one, so an invite carrying id 0 never enables the button.
        m_TeleportButton.isEnabled = (selfAllianceId != 0 && selfAllianceId == m_SystemTeleportInviteData.alliance_id);
    }
    private void Update()
    {
        if (UIManager.inst.IsTopPopup(ID))
        {
            m_AllianceSymbol.gameObject.SetActive(true);
        }
        else
        {
            m_AllianceSymbol.gameObject.SetActive(false);
        }
        // Re-checked every frame so that joining or leaving an alliance while the popup is open
        // updates the button.
        UpdateButton();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        string datastring = Utils.Object2Json(param.hashtable["data"]);
        m_SystemTeleportInviteData = JsonReader.Deserialize<SystemTeleportInviteData>(datastring);
        UpdateUI();
        
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public class SystemTeleportInviteData
    {
        public int symbol_code;
        public string name;
        public string acronym;
        public long alliance_id;
    }

}
