/*
 * Player-to-player mail whose body params hold a conversation thread. GetPlayerMessageEntries
 * parses those params once into a cached list of PlayerMessageEntry objects, and AddMessageEntries
 * appends to that list. ApplyData drops the cache so that new data is parsed again on the next
 * use. The mail's body string is the content of the last entry, and Display opens the history
 * dialog focused on this mail before marking it read.
 */
using System.Collections;
using System.Collections.Generic;
using UI;

public class PlayerMessage : AbstractMailEntry
{
    public string content
    {
        get 
        {
            if (body == null)
                return "Loading...";
            else
                return body["text"] as string;
        }
        set
        {
            if (!body.ContainsKey("text"))
                body.Add("text", string.Empty);
            body["text"] = value;

            if (mailUpdated != null)
                mailUpdated();
        }
    }

    public override void ApplyData(Hashtable ht)
    {
        base.ApplyData(ht);
        // Dropping the cache also discards any entries added through AddMessageEntries that are
        // not in the new body.
        if (playerMessageEntries != null)
        {
            playerMessageEntries.Clear();
            playerMessageEntries = null;
        }
    }

    private List<PlayerMessageEntry> playerMessageEntries;
    public List<PlayerMessageEntry> GetPlayerMessageEntries()
    {
        if (playerMessageEntries == null)
        {
            playerMessageEntries = new List<PlayerMessageEntry>();
            // The t, c and u fields of each param fill the entry's time, content and sender uid;
            // when the optional g flag parses as true, the localized sent-to-all text is put
            // before the content.
            var array = HtBody["params"] as ArrayList;
            for (int i = 0; i < array.Count; i++)
            {
                Hashtable entryHash = array[i] as Hashtable;
                PlayerMessageEntry entry = new PlayerMessageEntry();
                entry.time = int.Parse(entryHash["t"].ToString());
                if(entryHash.ContainsKey("g") && bool.Parse(entryHash["g"].ToString()))
                    entry.content = Utils.XLAT("mail_message_type_sent_to_all") + entryHash["c"].ToString();
                else
                    entry.content = entryHash["c"].ToString();

                entry.fromUID = long.Parse(entryHash["u"].ToString());
                // Messages from the current player use the player's own portrait; every other
                // sender gets this mail's sender portrait.
                entry.fromPortrait = entry.fromUID == PlayerData.inst.uid ? 
                    PlayerData.inst.userData.portrait.ToString() : from_portrait;
                playerMessageEntries.Add(entry);
            }
        }
        return playerMessageEntries;
    }

    public void GetPreMessage()
    {

    }

    /// <summary>
    /// Appends to the cache. If the cache is empty, the body is parsed first.
    /// </summary>
    public void AddMessageEntries(PlayerMessageEntry entry)
    {
        if (playerMessageEntries == null)
            GetPlayerMessageEntries();
        playerMessageEntries.Add(entry);
        if (mailUpdated != null)
            mailUpdated();
    }

    public override string GetBodyString()
    {
        // Parses the thread on first use and returns the text of the last-listed entry.
        return GetPlayerMessageEntries ()[GetPlayerMessageEntries ().Count - 1].content;
    }
        

    public override string ToString()
    {
        return base.ToString() +
            "content=" + content;
    }

    public override void Display()
    {
        UIManager.inst.OpenDlg("Mail/MailHistroryDlg",
                               new MailHistrotyDlg.Parameter() { mail = this, focusMailID = mailID });
        base.Display();
    }
}

public class PlayerMessageEntry
{
	public long time;
    public string content;
    public long fromUID;
    public string fromPortrait;
}
