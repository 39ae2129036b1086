/*
 * Yes/no confirmation for a speed-up. InitUI wires the three buttons and stores the action, which
 * runs only on yes and only after the popup has closed.
 */
using UnityEngine;

public class SpeedupConfimPopup : PopupBase
{
    public UIButton closeBtn;
    public UIButton yesBtn;
    public UIButton noBtn;

    private System.Action yes;


    public void InitUI(System.Action yes)
    {
        closeBtn.onClick.Add(new EventDelegate(OnCloseBtnClicked));
        yesBtn.onClick.Add(new EventDelegate(OnYesBtnClicked));
        noBtn.onClick.Add(new EventDelegate(OnNoBtnClicked));
        this.yes = yes;
    }

    void OnCloseBtnClicked()
    {
        Close();
    }

    void OnYesBtnClicked()
    {
        Close();
        if (yes != null)
            yes();
    }

    void OnNoBtnClicked()
    {
        Close();
    }
}
