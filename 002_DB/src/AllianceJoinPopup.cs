/*
 * Shows a welcome popup for joining an alliance. It loads two textures on open and releases them
 * on close. The join button is shown only when the parameter asks for it, and pressing it opens
 * the join dialog and closes the popup.
 */
using UnityEngine;
using UI;

public class AllianceJoinPopup : Popup
{
    public UITexture m_Girl;
    public UITexture m_Banner;
    public UIButton BT_join;
	
	/// <summary>
	/// Set by AllianceJoinDlg before it opens this popup, so the automatic opening happens at most
	/// once while the static value lasts.
	/// </summary>
	public static bool Displayed = false;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // Each texture built here is released in OnClose.
        BuilderFactory.Instance.Build(m_Girl, "Texture/Alliance/alliance_welcome_character", null, true);
        BuilderFactory.Instance.Build(m_Banner, "Texture/Alliance/first_join_alliance_banner", null, true);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        BuilderFactory.Instance.Release(m_Girl);
        BuilderFactory.Instance.Release(m_Banner);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        if (orgParam != null)
        {
            Parameter data = orgParam as Parameter;
            BT_join.gameObject.SetActive(data.showButton);
        }
        else
        {
            // A null parameter hides the join button; this is what happens when the join dialog
            // opens the popup, since the player is already there.
            BT_join.gameObject.SetActive(false);
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnJoinClicked()
    {
        // The join dialog is opened before this popup closes itself.
        UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", null, true, true, true);
        UIManager.inst.ClosePopup(ID, null);
    }

    public class Parameter : PopupParameter
    {
        public bool showButton;
    }
}
