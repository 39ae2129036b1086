/*
 * Lets the player edit the alliance announcement. On confirm it posts the player's uid and the
 * input text to "Alliance:updateAnnouncement", and closes itself only when the request succeeds.
 * The callback passed in Parameter when the popup is shown runs whenever the popup hides, by
 * either close path.
 */
using UnityEngine;
using System;
using UI;
using I2.Loc;
using System.Collections;

public class AllianceChangePublicMessagePopup : Popup
{
    public UILabel title;
    public UILabel tip1;
    public UILabel tip2;
    public UILabel mottonLabel;
    public UIInput inputLabel;
    public UIButton confirmBtn;

    private Action publicMessageChangeCallBack;

    /// <summary>
    /// Expects orgParam to be a Parameter, and keeps its callback for OnHide.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        publicMessageChangeCallBack = (orgParam as Parameter).publicMessageChangeCallBack;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // The callback is optional; with none set, hiding does nothing extra.
        if(publicMessageChangeCallBack!=null)
        {
            publicMessageChangeCallBack();
        }
    }

    public void OnConfirmBtnClick()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid",PlayerData.inst.uid);
        // The text is read from the input field, not from the label.
        postData.Add("content",inputLabel.value);
        MessageHub.inst.GetPortByAction("Alliance:updateAnnouncement").SendRequest(postData, UpdageAnnouncementCallback, true);
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// When the request fails the popup stays open with the text still in the input, so the player
    /// can confirm again.
    /// </summary>
    private void UpdageAnnouncementCallback(bool ret, object data)
    {
        if (ret)
        {
            OnCloseBtnClick();
        }
    }

    /// <summary>
    /// Rejects line breaks under the NGUI convention that returning the null character drops the
    /// typed character; any other character is kept as typed.
    /// </summary>
    private char InputValidator(string text, int charIndex, char addedChar)
    {
        if (addedChar == '\n')
        {
            return '\0';
        }
        else
        {
            return addedChar;
        }
    }

    public class Parameter: Popup.PopupParameter
    {
        public Action publicMessageChangeCallBack;
    }


}
