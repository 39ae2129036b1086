/*
 * Three-option popup: each button runs its caller-supplied callback and then closes the popup, and
 * closing clears every click list, so the next Initailize starts from empty lists.
 */
using UnityEngine;
using UI;


public class MailContactFunctionPopUp : PopupBase
{
    public UIButton btn1;
    public UIButton btn2;
    public UIButton btn3;
    public UIButton closeBtn;

    public void Initailize(EventDelegate callBack1, EventDelegate callBack2, EventDelegate callBack3)
    {
        btn1.onClick.Add(callBack1);
        // Close is added after the callback, so the callback runs first.
        btn1.onClick.Add(new EventDelegate(this, "Close"));

        btn2.onClick.Add(callBack2);
        btn2.onClick.Add(new EventDelegate(this, "Close"));

        btn3.onClick.Add(callBack3);
        btn3.onClick.Add(new EventDelegate(this, "Close"));

        closeBtn.onClick.Add(new EventDelegate(this, "Close"));
    }

    public override void OnClosePopup()
    {
        base.OnClosePopup();
        btn1.onClick.Clear();
        btn2.onClick.Clear();
        btn3.onClick.Clear();
        closeBtn.onClick.Clear();
    }
}
