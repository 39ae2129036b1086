/*
 * Dialog that hosts the march list panel. On show it sets the list state, hands the panel its
 * detail callback and rebuilds the list. On hide it sets the same state and disposes of the
 * panel's rows. SetDialogState and OnMarchDetail have empty bodies, so neither the state nor
 * detail requests change anything here.
 */
using UnityEngine;
using System.Collections;
using UI;
using DB;

public class WatchtowerMarchesDialog : Dialog {
    public enum DialogState {
        MarchList,
        MarchDetail
    }

    public UIButton m_BackButton;

    public GameObject m_MarchListPanel;

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        SetDialogState(DialogState.MarchList);

        WatchtowerMarchListPanel marchListPanel = m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
        marchListPanel.onMarchDetail = OnMarchDetail;
        marchListPanel.UpdateData();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        SetDialogState(DialogState.MarchList);

        WatchtowerMarchListPanel marchListPanel = m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
        marchListPanel.onMarchDetail = OnMarchDetail;
        marchListPanel.Dispose();
    }


    /// <summary>
    /// Returns to the previous dialog through UIManager.
    /// </summary>
    public void OnBackButtonClick() {
        UIManager.inst.BackToPreDlg(null, null);
    }

    public void SetDialogState(DialogState state) {
    }

    void OnMarchDetail(Hashtable detail) {

    }

}
