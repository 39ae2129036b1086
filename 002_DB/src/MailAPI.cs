/*
 * Wraps the mail and player server endpoints behind callback methods: each method packs its
 * arguments into a Hashtable, sends it through a HubPort created in Initialize, and on a
 * successful reply either calls the caller's callback or republishes the mail payloads as engine
 * events. Initialize must run before any other method, because until then every port field is
 * null. It also subscribes OnMailReceived to server-pushed "mail" messages, which reach the rest
 * of the game through the same mail update event that SendMail raises. Callbacks are skipped when
 * a request fails, except where a method below says otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;

public class MailAPI
{
    HubPort _getListPort;
    HubPort _deleteMail;
    HubPort _sendMail;
    HubPort _sendAllianceMail;
    HubPort _getUserInfo;
    HubPort _getContacts;
    HubPort _validateRecipient;
    HubPort _gainAttachment;
    HubPort _tagRead;
    HubPort _tagFavorite;
    HubPort _getUnReadCount;
    HubPort _sendAlliacneMail;
    HubPort _getSharedMail;

    public MailController parent;

    public MailAPI()
    {

    }

    public void Initialize()
    {
        _getListPort = new HubPort("Mail:getList");
        _deleteMail = new HubPort("Mail:deleteMail");
        _sendMail = new HubPort("Mail:sendMail");
        _getUserInfo = new HubPort("Player:getUserInfoByUsername");
        _getContacts = new HubPort("Player:fetchContacts");
        _validateRecipient = new HubPort("Mail:validateRecipient");
        _gainAttachment = new HubPort("Mail:gainAttachment");
        _tagRead = new HubPort("Mail:tagRead");
        _tagFavorite = new HubPort("Mail:tagFavorite");
        _getUnReadCount = new HubPort("Mail:getUnReadCount");
        _getSharedMail = new HubPort("Mail:getSharedMail");
        _sendAlliacneMail = new HubPort("Mail:sendAllianceMail");

        // Mail pushed by the server arrives through the hub's "mail" action rather than as the
        // reply to a request, and is handled by OnMailReceived.
        MessageHub.inst.GetPortByAction("mail").AddEvent(OnMailReceived);
    }

    /// <summary>
    /// Posts content together with alliance_id; callBack runs only when the request succeeds and
    /// receives none of the reply.
    /// </summary>
    public void SendAllianceMail(long alliance_id, string content, Action callBack)
    {
        Hashtable get = new Hashtable();
        get.Add("alliance_id", alliance_id);
        get.Add("text", content);
        _sendAlliacneMail.SendRequest(get, (ret, data) =>
            {
                if (ret && callBack != null)
                {
                    callBack();
                }
            }
        );
    }

    /// <summary>
    /// Sends an empty payload and hands the reply to calllBack cast as a Hashtable, so a reply of
    /// another type arrives as null.
    /// </summary>
    public void GetUnreadCount(Action<Hashtable> calllBack)
    {
        Hashtable param = new Hashtable();
        _getUnReadCount.SendLoader(param, (success, obj) =>
        {
            if (success && calllBack != null)
                calllBack(obj as Hashtable);
        }
        );
    }

    /// <summary>
    /// Each dictionary entry maps a mail id to its new favourite flag, which goes out as 1 or 0
    /// under "mails".
    /// </summary>
    public void TagFavorite(Dictionary<long, bool> mails, int category, Action callBack = null)
    {
        Hashtable get = new Hashtable();
        // isFav ends up holding the value of the last pair enumerated, so that pair alone picks
        // the "added" or "deleted" toast; for an empty dictionary it stays false.
        bool isFav = false;
        foreach (var item in mails)
        {
            isFav = item.Value;
            get.Add(item.Key, item.Value ? 1 : 0);
        }
        Hashtable post = new Hashtable();
        post.Add("mails", get);
        post.Add("category", category);

        _tagFavorite.SendLoader(post, (success, obj) =>
        {
            if (success)
            {
                if (isFav)
                {
                    UIManager.inst.ShowBasicToast("toast_favorite_add");
                }
                else
                {
                    UIManager.inst.ShowBasicToast("toast_favorite_delete");
                }

                if (callBack != null)
                {
                    callBack();
                }
            }
        }
        );
    }

    /// <summary>
    /// Fetches one page of mails in a category after lastMailID and publishes each entry as a
    /// received-mail event with true as its second argument; the events carry the data, and
    /// initCallBack only signals completion. blockSceen is passed straight through to SendRequest.
    /// </summary>
    public void GetList(long lastMailID, int category, Action initCallBack, bool blockSceen = true)
    {
        Hashtable postData = new Hashtable();
        postData.Add("last_mail_id", lastMailID);
        postData.Add("category", category);
        _getListPort.SendRequest(postData, (ret, result) =>
        {
            if (ret)
            {
                Hashtable hashtable = result as Hashtable;
                if (hashtable != null)
                {
                    ArrayList ar = hashtable["list"] as ArrayList;

                    // When the reply holds no "list" array the lambda returns before initCallBack,
                    // whereas a reply that is not a Hashtable at all still reaches initCallBack.
                    if (ar == null)
                    {
                        return;
                    }

                    for (int i = 0; i < ar.Count; ++i)
                    {
                        GameEngine.Instance.events.Publish_OnReceiveMail(ar[i] as Hashtable, true);
                    }
                }

                if (initCallBack != null)
                {
                    initCallBack();
                }
            }
        }, blockSceen
        );
    }

    /// <summary>
    /// Same paging flow as GetList, but the category is fixed to 5 and each entry is published
    /// through the favourite-mail event instead.
    /// </summary>
    public void GetFavList(long lastMailID, Action initCallBack, bool blockScene = true)
    {
        Hashtable postData = new Hashtable();
        postData.Add("last_mail_id", lastMailID);
        postData.Add("category", 5);
        _getListPort.SendRequest(postData, (ret, result) =>
        {
            if (ret)
            {
                Hashtable hashtable = result as Hashtable;
                if (hashtable != null)
                {
                    ArrayList ar = hashtable["list"] as ArrayList;

                    if (ar == null)
                    {
                        return;
                    }

                    for (int i = 0; i < ar.Count; ++i)
                    {
                        GameEngine.Instance.events.Publish_OnReceiveFavMail(ar[i] as Hashtable, true);
                    }
                }

                if (initCallBack != null)
                {
                    initCallBack();
                }
            }
        }, blockScene
        );
    }

    /// <summary>
    /// An empty id list calls callBack at once without contacting the server, so the caller is
    /// notified either way.
    /// </summary>
    public void DeleteMail(int category, List<long> mailIds, Action callBack = null)
    {
        if (mailIds.Count == 0)
        {
            if (callBack != null)
            {
                callBack();
            }
            return;
        }

        // Ids are copied into an ArrayList because that is the collection placed in the payload.
        ArrayList mails = new ArrayList(mailIds.Count);
        for (int i = 0; i < mailIds.Count; i++)
        {
            mails.Add(mailIds[i]);
        }

        Hashtable postData = new Hashtable();
        postData.Add("category", category);
        postData.Add("mail_ids", mails);

        _deleteMail.SendRequest(postData, (ret, obj) =>
        {
            if (ret && callBack != null)
            {
                callBack();
            }
        }
        );
    }

    /// <summary>
    /// Unlike DeleteMail, an empty list returns here without invoking callBack.
    /// </summary>
    public void TagRead(int category, List<long> mailIds, Action callBack = null)
    {
        if (mailIds.Count == 0)
        {
            return;
        }

        ArrayList mails = new ArrayList(mailIds.Count);
        for (int i = 0; i < mailIds.Count; i++)
        {
            mails.Add(mailIds[i]);
        }

        Hashtable postData = new Hashtable();
        postData.Add("category", category);
        postData.Add("mail_ids", mails);

        _tagRead.SendLoader(postData, (ret, obj) =>
        {
            if (ret && callBack != null)
            {
                callBack();
            }
        }
        );
    }

    /// <summary>
    /// recipents holds uids, not usernames: the compose dialog passes the uids returned by
    /// validation. Any ArrayList in the reply is published entry by entry as mail updates even when
    /// ret is false; only callBack waits for success.
    /// </summary>
    public void SendMail(ArrayList recipents, string content, Action callBack)
    {
        Hashtable postData = new Hashtable();
        postData.Add("text", content);
        postData.Add("to_uids", recipents);
        _sendMail.SendRequest(postData, (ret, response) =>
        {
            ArrayList ar = response as ArrayList;

            if (ar != null)
            {
                for (int i = 0; i < ar.Count; ++i)
                {
                    GameEngine.Instance.events.Publish_OnUpdateMail(ar[i] as Hashtable);
                }
            }

            if (ret && callBack != null)
            {
                callBack();
            }
        }
        );
    }

    /// <summary>
    /// Resolves a username to its uid: success gets the "uid" value parsed as long, and fail runs
    /// on every other outcome, including a missing key, a reply that is not a Hashtable, or a null
    /// success delegate.
    /// </summary>
    public void GetUserInfoByUsername(string username, System.Action<long> success, System.Action fail)
    {
        Hashtable postData = new Hashtable();
        postData.Add("username", username);
        _getUserInfo.SendRequest(postData, (ret, response) =>
        {
            Hashtable hashtable = response as Hashtable;

            if (ret && success != null && hashtable != null && hashtable.ContainsKey("uid"))
            {
                success(long.Parse(hashtable["uid"].ToString()));
            }
            else if (fail != null)
            {
                fail();
            }
        }
        );
    }

    /// <summary>
    /// This method and GainAttachment hand callBack straight to SendRequest, so it receives the
    /// success flag and the raw reply unfiltered.
    /// </summary>
    public void ValidateRecipient(ArrayList recipients, Action<bool, object> callBack)
    {
        Hashtable postData = new Hashtable();
        postData.Add("user_names", recipients);
        _validateRecipient.SendRequest(postData, callBack);
    }

    public void GainAttachment(int category, long mailID, Action<bool, object> callBack)
    {
        Hashtable postData = new Hashtable();
        postData.Add("category", category);
        postData.Add("mail_id", mailID);
        _gainAttachment.SendRequest(postData, callBack);
    }

    public void GetContacts(string uid, System.Action<Hashtable> success)
    {
        Hashtable postData = new Hashtable();
        // uid arrives as a string but is sent as an int, so a non-numeric string or one beyond int
        // range makes int.Parse throw before any request is made.
        postData.Add("uid", int.Parse(uid));
        _getContacts.SendRequest(postData, (ret, response) =>
        {
            Hashtable hashtable = response as Hashtable;

            if (ret && hashtable != null && success != null)
            {
                success(hashtable);
            }
        }
        );
    }

    /// <summary>
    /// user goes out as "mail_uid" beside "mail_id"; success gets the reply only when it is a
    /// Hashtable.
    /// </summary>
    public void GetSharedMail(long user, long mailid, Action<Hashtable> success)
    {
        Hashtable postData = new Hashtable();
        postData.Add("mail_uid", user);
        postData.Add("mail_id", mailid);
        _getSharedMail.SendRequest(postData, (ret, response) =>
        {
            Hashtable hashtable = response as Hashtable;

            if (ret && hashtable != null && success != null)
            {
                success(hashtable);
            }
        }
        );
    }

    /// <summary>
    /// The payload's "mail" entry is republished as a mail update; a payload that is not a
    /// Hashtable is ignored.
    /// </summary>
    void OnMailReceived(object obj)
    {
        Hashtable argu = obj as Hashtable;

        if (argu != null)
        {
            GameEngine.Instance.events.Publish_OnUpdateMail(argu["mail"] as Hashtable);
        }
    }
}
