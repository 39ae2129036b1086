/*
 * Static helpers that check contact actions on the client and send them to the server through
 * message hub ports. Adding and blocking first check the local contacts table and the configured
 * limits, and show a one-button warning box instead of sending when a check fails. Removing,
 * unblocking and answering invites go straight to the server. Each request posts the target uid
 * plus an operation word and passes the optional callback to the port.
 */
using UnityEngine;
using System.Collections;
using DB;


public class ContactManager
{
    /// <summary>
    /// Checks run in order and the first match wins: self, already a friend, blocked either way,
    /// then a full list. For example, with a limit of 50, 50 friends give the full-list warning and
    /// 49 let the request go out. No warning path calls the callback.
    /// </summary>
    public static void AddContact(long uid, System.Action<bool, object> callback = null)
    {
        if (uid == PlayerData.inst.uid)
        {
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = "Can't add yourself to contact.";
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else if(DBManager.inst.DB_Contacts.friends.Contains(uid))
        {
            string name = DB.DBManager.inst.DB_User.Get(uid).userName;
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = string.Format("{0} is your friend now", name);
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else if(DBManager.inst.DB_Contacts.beBlocked.Contains(uid)
             ||DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            string name = DB.DBManager.inst.DB_User.Get(uid).userName;
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = string.Format("{0} is blocking your or be blocked by you", name);
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else if (DBManager.inst.DB_Contacts.friends.Count >= (long)ConfigManager.inst.DB_GameConfig.GetData("contact_friend_limit_value").Value)
        {
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = "Your friend list is full.";
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else
        {
            AddOrRemoveContact(uid, true, callback);
        }
    }

    public static void RemoveContact(long uid, System.Action<bool, object> callback = null)
    {
        AddOrRemoveContact(uid, false, callback);
    }

    /// <summary>
    /// Posts contact_uid and operate ("add" or "remove") to the Player:addOrRemoveContacts action.
    /// The reply goes only to the given callback, which defaults to null.
    /// </summary>
    private static void AddOrRemoveContact(long uid, bool add, System.Action<bool, object> callback = null)
    {
        HubPort port = MessageHub.inst.GetPortByAction("Player:addOrRemoveContacts");
        Hashtable postData = Utils.Hash(
            "contact_uid", uid,
            "operate", add ? "add" : "remove"
            );
        port.SendRequest(postData, callback);
    }


    public static void AcceptInvited(long uid, System.Action<bool, object> callback = null)
    {
        AcceptOrDenyInvited(uid, true, callback);
    }

    public static void DenyInvited(long uid, System.Action<bool, object> callback = null)
    {
        AcceptOrDenyInvited(uid, false, callback);
    }

    /// <summary>
    /// Same request shape as AddOrRemoveContact, with operate set to accept or deny on the invite
    /// action.
    /// </summary>
    private static void AcceptOrDenyInvited(long uid, bool accept, System.Action<bool, object> callback = null)
    {
        HubPort port = MessageHub.inst.GetPortByAction("Player:acceptOrDenyContactsInvite");
        Hashtable postData = Utils.Hash(
            "contact_uid", uid,
            "operate", accept ? "accept" : "deny"
            );
        port.SendRequest(postData, callback);
    }

    /// <summary>
    /// Checks self, already blocking, then the configured block limit. Unlike AddContact, being
    /// blocked by the other user does not stop the request. No warning path calls the callback.
    /// </summary>
    public static void BlockUser(long uid, System.Action<bool, object> callback = null)
    {
        if (uid == PlayerData.inst.uid)
        {
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = "Can't Block yourself to contact.";
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else if(DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            string name = DB.DBManager.inst.DB_User.Get(uid).userName;
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = string.Format("{0} is blocking your or be blocked by you", name);
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else if (DBManager.inst.DB_Contacts.blocking.Count >= (long)ConfigManager.inst.DB_GameConfig.GetData("contact_block_limit_value").Value)
        {
            var ps = new MessageBoxWith1Button.Parameter();
            ps.Title = "Warning";
            ps.Content = "Your blocking list is full.";
            ps.Okay = "OKAY";
            ps.OkayCallback = null;
            UI.UIManager.inst.OpenPopup("MessageBoxWith1Button", ps);
        }
        else
        {
            BlockOrUnblockUser(uid, true, callback);
        }
    }

    public static void UnblockUser(long uid, System.Action<bool, object> callback = null)
    {
        BlockOrUnblockUser(uid, false, callback);
    }

    /// <summary>
    /// Posts contact_uid and operate as block or unblock.
    /// </summary>
    private static void BlockOrUnblockUser(long uid, bool block, System.Action<bool, object> callback = null)
    {
        HubPort port = MessageHub.inst.GetPortByAction("Player:blockOrUnblockContacts");
        Hashtable postData = Utils.Hash(
            "contact_uid", uid,
            "operate", block ? "block" : "unblock"
            );
        port.SendRequest(postData, callback);
    }
}
