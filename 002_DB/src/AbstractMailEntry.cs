/*
 * Holds one mail parsed from a server Hashtable. ApplyData keeps the raw table in data and copies
 * its string-encoded fields into typed fields, and body is the table under its "data" key. The
 * favorite and read setters raise mailUpdated only on a change, while attachment_status always
 * raises it and also notifies the controller. Title and body text come either from per-language
 * tables in the first param or from a localization key filled with positional params. Display
 * marks an unread mail as read through the controller, and subclasses extend ApplyData and
 * Display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class AbstractMailEntry
{

    /// <summary>
    /// Zero marks an unset mail ID; _mailID keeps this value until ApplyData reads a mail_id.
    /// </summary>
    public const long InvalidMailID = 0L;

    protected MailStatus _status;
    protected MailCategory _category;
    protected string _from_portrait;
    protected int _attachment_status;

    /// <summary>
    /// Reads and writes the "data" entry of the raw table, so ApplyData must have set data first;
    /// bodyLoaded is false while that entry is missing or not a Hashtable.
    /// </summary>
    public Hashtable body
    {
        get
        {
            return data["data"] as Hashtable;
        }
        set
        {
            data["data"] = value;
        }
    }    // mail body

    public Hashtable data
    {
        get;
        protected set;
    }

    public System.Action mailUpdated;

    public MailAPI mailAPI;

    public MailController controller;

    /// <summary>
    /// Keeps ht as the raw table and parses each string field only when it is present, so absent
    /// keys leave earlier values in place; int.Parse and long.Parse throw on non-numeric strings. A
    /// null ht is ignored and mailUpdated is not raised.
    /// </summary>
    public virtual void ApplyData(Hashtable ht)
    {
        if (ht == null)
            return;
        data = ht;
        string t = ht["mail_id"] as string;
        if (t != null)
            _mailID = long.Parse(t);
        t = ht["status"] as string;
        if (t != null)
            _status = (MailStatus)int.Parse(t);
        t = ht["attachment_status"] as string;
        if (t != null)
            _attachment_status = int.Parse(t);
        t = ht["ctime"] as string;
        if (t != null)
            _time = long.Parse(t);
        t = ht["from_uid"] as string;
        if (t != null)
            _fromUID = long.Parse(t);
        t = ht["uid"] as string;
        if (t != null)
            _toUID = long.Parse(t);
        // Computed after uid is parsed; a mail addressed to anyone other than the current player
        // counts as shared.
        _isShared = (_toUID != PlayerData.inst.uid);

        // The same status string also drives the read flag: any value other than "0" counts as
        // read.
        t = ht["status"] as string;
        if(t != null)
            _isRead = t != "0";

        t = ht["favorite"] as string;
        if (t != null)
            _isFav = t != "0";
        _subject = ht["subject"] as string;
        _sender = ht["from_uname"] as string;
        string tmp = ht["to_username"] as string;
        // Falls back to the current player's name when to_username is missing or empty.
        _recipient = string.IsNullOrEmpty(tmp) ? PlayerData.inst.userData.userName : tmp;
        
        t = ht["type"] as string;
        if (t != null)
            type = (MailType)int.Parse(t);
        t = ht["category"] as string;
        if (t != null)
            _category = (MailCategory)int.Parse(t);
        t = ht["from_portrait"] as string;
        if (t != null)
            _from_portrait = t;

        body = ht["data"] as Hashtable;
        // Listeners are told once, after all fields are applied.
        if (mailUpdated != null)
            mailUpdated();
    }

    public MailStatus status
    {
        get { return _status; }
        set { _status = value; }
    }

    public MailCategory category
    {
        get { return _category; }
    }

    public string from_portrait
    {
        get { return _from_portrait; }
    }

    public int attachment_status
    {
        get { return _attachment_status; }
        // This setter always writes the value back to the raw table, raises mailUpdated and
        // notifies the controller, even when the value is unchanged.
        set { 
            _attachment_status = value;
            data["attachment_status"] = _attachment_status;
            if (mailUpdated != null)
                mailUpdated();

            if (controller != null)
                controller.MailGainAttachChanged (this);
        }
    }

    public MailType type
    {
        get; set;
    }

    public bool bodyLoaded
    {
        get { return body != null; }
    }

    private bool _isFav = false;

    public bool isFavorite
    {
        get { return _isFav; }
        set {
            // Listeners fire only on an actual change, so setting the same value again is silent.
            if (_isFav != value)
            {
                _isFav = value;
                if (mailUpdated != null)
                    mailUpdated();
            }
        }
    }

    private bool _isRead = false;

    public bool isRead
    {
        get { return _isRead; }
        set
        {
            if (_isRead != value)
            {
                _isRead = value;
                if (mailUpdated != null)
                    mailUpdated();
            }
        }
    }

    // 添加是否共享报告
    private bool _isShared;

    public bool isShared
    {
        get { return _isShared; }
        set { _isShared = value; }
    }

    protected string _subject;

    public string subject
    {
        get { return _subject; }
        set { _subject = value; }
    }

    public string displaySubject
    {
        get { 
            // Keeps the text before the first colon, e.g. "Battle:Won" gives "Battle"; a subject
            // without a colon comes back whole.
            if (subject.Contains(":"))
                return subject.Substring (0, subject.IndexOf (":"));
            return subject;
        }
    }

    protected long _mailID;

    public long mailID
    {
        get { return _mailID; }
        set { _mailID = value; }
    }
    
    protected long _time;

    public string time
    {
        get
        {
            // Converts the stored server timestamp and pads each part to at least two digits; the
            // year keeps all its digits, and two spaces separate the date from the time.
            DateTime d = Utils.ServerTime2DateTime(_time);
            return string.Format(
                "{0}/{1}/{2}  {3}:{4}:{5}", d.Year.ToString("00"), d.Month.ToString("00"),
                d.Day.ToString("00"), d.Hour.ToString("00"), d.Minute.ToString("00"), d.Second.ToString("00"));
        }
    }

    public long timeAsInt
    {
        get { return _time; }
        set { _time = value; }
    }

    protected string _sender;

    public string sender
    {
        get { return _sender; }
        set { _sender = value; }
    }

    protected long _fromUID = -1L;

    public long fromUID
    {
        get { return _fromUID; }
        set { _fromUID = value; }
    }


    protected long _toUID = -1L;

    public long toUID
    {
        get { return _toUID; }
        set { _toUID = value; }
    }

    protected string _recipient;

    public string recipient
    {
        get { return _recipient; }
        set { _recipient = value; }
    }
    
    // multi recipient
    protected ArrayList _recipients;
    
    public ArrayList recipients
    {
        get { return _recipients; }
        set { _recipients = value; }
    }
    
    public virtual void Display()
    {
        // Only an unread mail asks the controller to mark it read, passing this mail's category as
        // an int and a one-item list.
        if (!isRead)
            controller.MarkMailAsRead((int)category, new List<AbstractMailEntry> { this }, true);
    }

    public Hashtable HtTitle
    {
        get { return data["title"] as Hashtable; }
    }

    public Hashtable HtBody
    {
        get { return data["body"] as Hashtable; }
    }

    /// <summary>
    /// Multi-language notices read a per-language table from the title's first param, trying the
    /// current language code, then "en", and otherwise returning an empty string. Every other type
    /// passes the title key to GetWithPara with params keyed by position, e.g. ["north", 5] becomes
    /// {"0":"north","1":"5"}.
    /// </summary>
    public string GetTitleString()
    {
        if (type == MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG)
        {
            string curLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
            ArrayList titleArray = HtTitle["params"] as ArrayList;
            Hashtable contentHash = titleArray[0] as Hashtable;
            if (contentHash != null)
            {
                var body = contentHash["body"] as Hashtable;
                if (body.ContainsKey(curLang))
                    return body[curLang].ToString();
                else if (body.ContainsKey("en"))
                    return body["en"].ToString();
            }
        
            return string.Empty;
        }

        ArrayList tempArray = HtTitle["params"] as ArrayList;
        string key = HtTitle["key"].ToString();
        Dictionary<string, string> replaceString = new Dictionary<string, string>();
        if (tempArray != null)
        {
            for (int i = 0; i < tempArray.Count; i++)
            {
                replaceString.Add(i.ToString(), tempArray[i].ToString());
            }
        }

        return ScriptLocalization.GetWithPara(key, replaceString);
    }

    /// <summary>
    /// Version mails and multi-language notices pick their text from the body's first param the
    /// same way the title does. Every other type first passes each param through
    /// ScriptLocalization.Get, so a param may itself be a localization key, and then substitutes
    /// the params by position into the body key.
    /// </summary>
    public virtual string GetBodyString ()
    {
        if (type == MailType.MAIL_TYPE_SYSTEM_VERSION || type == MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG)
        {
            string curLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
            ArrayList bodyArray = HtBody["params"] as ArrayList;
            Hashtable contentHash = bodyArray[0] as Hashtable;
            if (contentHash != null)
            {
                var body = contentHash["body"] as Hashtable;
                if (body.ContainsKey(curLang))
                    return body[curLang].ToString();
                else if (body.ContainsKey("en"))
                    return body["en"].ToString();
            }
            return string.Empty;
        }
        else
        {
            ArrayList bodyArray = HtBody["params"] as ArrayList;
            string bodyKey = HtBody["key"].ToString();
            Dictionary<string, string> replaceString = new Dictionary<string, string>();
            if (bodyArray != null)
            {
                for (int i = 0; i < bodyArray.Count; i++)
                {
                    replaceString.Add(i.ToString(), ScriptLocalization.Get(bodyArray[i].ToString(), false));
                }
            }
            string bodyString = ScriptLocalization.GetWithPara(bodyKey, replaceString);
            return bodyString;
        }
    }

    public string GetPotraitPath()
    {
        // Player mails use the sender's portrait number; every other mail uses its numeric mail
        // type, e.g. type 3 gives icon_mail_3.
        if (type == MailType.MAIL_TYPE_PLAYER)
            return "Texture/Hero/Portrait_Icon/player_portrait_icon_" + from_portrait;
        return "Texture/Mail/icon_mail_" + (int)type;
    }

    public string GetBackGroundPath()
    {
        return "Texture/Mail/icon_background_" + from_portrait;
    }

    public override string ToString()
    {
        return string.Format("[AbstractMailView status={0}, recipient={1}, sender={2}, subject={3}, mailID={4}, isRead={5}, isFav={6}, data={7}, type={8}]",
                             status, recipient, sender, subject, mailID, isRead, _isFav, Utils.Object2Json(data), type.ToString());
    }
    
    public int AttachmentExpirationTime
    {
        // Calling ToString before parsing accepts the field whether the server sent it as a number
        // or a string; a missing key throws.
        get { return int.Parse( data["attachment_expiration_time"].ToString() ); }
    }
    
    public int AttachmentExpirationLeftTime
    {
        // Difference from the current server timestamp, e.g. an expiration of 1000 at server time
        // 400 leaves 600; the result goes negative once the time has passed.
        get { return AttachmentExpirationTime - NetServerTime.inst.ServerTimestamp; }
    }
}
