/*
 * Action popup for one friend. Show stores the uid and activates the popup. Each button then uses
 * that uid to compose mail, open a personal chat, remove the contact or block the user, and hides
 * the popup afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Chat;

public class ContactManagerContactPopup : MonoBehaviour
{
    long _uid;

    public void Show(long uid)
    {
        _uid = uid;
        this.gameObject.SetActive(true);
    }

    public void OnSendMailButtonClick()
    {
        // Mail and chat read the user from the local table to get the name and channel id.
        var user = DB.DBManager.inst.DB_User.Get(_uid);
        PlayerData.inst.mail.ComposeMail(new List<string>() { user.userName });
        gameObject.SetActive(false);
    }

    public void OnChatButtonClick()
    {
        var user = DB.DBManager.inst.DB_User.Get(_uid);
        UI.UIManager.inst.OpenDlg("ChatDlg", new ChatDlg.Parameter() { channelType = ChatDlg.Parameter.ChannelType.personal, privateChannelId = user.channelId, privateChannelName = user.userName });
        gameObject.SetActive(false);
    }

    public void OnRemoveClick()
    {
        ContactManager.RemoveContact(_uid);
        gameObject.SetActive(false);
    }

    public void OnBlockClick()
    {
        ContactManager.BlockUser(_uid);
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
