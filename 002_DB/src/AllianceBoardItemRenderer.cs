/*
 * One row on the alliance board: it shows a payload's portrait, name, relative time and text. It
 * keeps the payload so the board can sort by ctime and a click can open the per-player menu.
 */
using UnityEngine;

using DB;
using UI;

public class AllianceBoardItemRenderer : MonoBehaviour
{
    public UITexture m_PortraitIcon;
    public UILabel m_UserName;
    public UILabel m_DateTime;
    public UILabel m_Text;

    AllianceBoardPayload m_Payload;

    public void SetData(AllianceBoardPayload payload)
    {
        m_Payload = payload;

        // The portrait texture path ends with the payload's portrait value.
        BuilderFactory.Instance.HandyBuild(m_PortraitIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + payload.portrait);
        m_UserName.text = payload.name;
        // Shows a relative time built from ctime, not an absolute date.
        m_DateTime.text = Utils.FormatTimeAgo(payload.ctime);
        m_Text.text = payload.content;
    }

    public AllianceBoardPayload Payload
    {
        get
        {
            return m_Payload;
        }
    }

    /// <summary>
    /// Passes the whole payload to the menu popup, which reads uid and name from it.
    /// </summary>
    public void OnItemClick()
    {
        AllianceBoardMenuPopup.Parameter param = new AllianceBoardMenuPopup.Parameter();
        param.payload = m_Payload;
        UIManager.inst.OpenPopup("Alliance/AllianceBoardMenuPopup", param);
    }
}
