/*
 * Popup for writing a message to an alliance. OnShow takes the alliance id from its parameter and
 * clears the input. OnSendClicked closes the popup, then passes the id and the typed text to
 * AllianceManager.ApplyComment.
 */
using UnityEngine;
using DB;
using UI;

public class AllianceApplication : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public long allianceId;
    }

    public UIInput m_MessageInput;
    public UIButton m_SendButton;

    private long m_AllianceID;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as AllianceApplication.Parameter;
        m_AllianceID = param.allianceId;
        m_SendButton.isEnabled = false;
        m_MessageInput.defaultText = I2.Loc.ScriptLocalization.Get("alliance_application_message_placeholder", false);
        m_MessageInput.value = string.Empty;
    }

    public void OnCloseClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnSendClicked()
    {
        OnCloseClicked();
        AllianceManager.Instance.ApplyComment(m_AllianceID, m_MessageInput.value, null);
    }

    void Update()
    {
        // Runs every frame, so the Send button follows the text without an input-change callback;
        // an empty message keeps it disabled.
        m_SendButton.isEnabled = (m_MessageInput.value.Length > 0);
    }
}
