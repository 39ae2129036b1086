/*
 * System mail that, after the base parse, turns its attachment into a Reward and reads from the
 * first body param either a target version, for version mails, or a templated link. Whether the
 * link was clicked is stored in PlayerPrefs under a key for each mail ID. Display picks a popup by
 * mail type (integral reward, version or general system mail) and then lets the base class mark
 * the mail read.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class SystemMessage : AbstractMailEntry
{
    private const string LINK_MAIL_PREFS_KEY = "link_mail_prefs_key";

    /// <summary>
    /// Stored for each mail, e.g. mail ID 42 uses the key link_mail_prefs_key42; reads 0 when never
    /// set.
    /// </summary>
    public int linkClicked
    {
        get
        {
            return PlayerPrefs.GetInt(LINK_MAIL_PREFS_KEY + mailID, 0);
        }
        set
        {
            PlayerPrefs.SetInt(LINK_MAIL_PREFS_KEY + mailID, value);
        }
    }

    public string link = string.Empty;
    public int targetVersion = 0;

    public override void ApplyData(Hashtable ht)
    {
        base.ApplyData(ht);
        ConfigReward();
        // Version parsing and link parsing are exclusive: only version mails get targetVersion,
        // and every other type looks for a link.
        if (type == MailType.MAIL_TYPE_SYSTEM_VERSION)
        {
            ConfigVersion();
        }
        else
        {
            ConfigLink();
        }
    }

    private void ConfigLink()
    {
        ArrayList linkArray = HtBody["params"] as ArrayList;
        if (linkArray == null || linkArray.Count < 1)
            return;
        Hashtable contentHash = linkArray[0] as Hashtable;
        if (contentHash != null && contentHash.ContainsKey("link"))
        {
            link = contentHash["link"].ToString();
            // The link acts as a format string: {0} becomes the player's user name and {1} the
            // account ID.
            link = string.Format(link, PlayerData.inst.userData.userName, AccountManager.Instance.IxnelixID);
        }
    }

	private void ConfigVersion()
	{
		ArrayList versionArray = HtBody["params"] as ArrayList;
        if (versionArray == null || versionArray.Count < 1)
            return;
		Hashtable contentHash = versionArray[0] as Hashtable;
		if(contentHash != null)
		{
			string versionString = contentHash["version"].ToString();
            // Each part is weighted by a power of 1000 from the right, e.g. "1.2.3" gives
            // 1000000 + 2000 + 3 = 1002003, so parts up to 999 keep their order.
            targetVersion = 0;
            // For example, "2.10" gives 2010; a part that is not an integer makes int.Parse throw.
            string[] arr = versionString.Split(new char[]{'.'}, int.MaxValue);
            for (int i = arr.Length - 1; i >= 0; i--)
            {
                targetVersion +=(int)Math.Pow(1000,arr.Length - i -1) * int.Parse(arr[i]);
            }
		}
	}

    private void ConfigReward()
    {
        Hashtable attachment = data["attachment"] as Hashtable;
        // Without an attachment the method returns early, so a reward built by an earlier
        // ApplyData stays in place.
        if (attachment == null)
            return;

        // Each section below is filled only when its key exists, so items, resources and
        // goldReward stay null otherwise.
        reward = new Reward();

        if (attachment.ContainsKey("resource"))
        {
            reward.resources = new List<ResourceReward>();
            Hashtable res = attachment["resource"] as Hashtable;
            foreach (DictionaryEntry entry in res)
            {
                ResourceReward rw = new ResourceReward()
                {
                    resourceName = entry.Key.ToString(),
                    amount = int.Parse(entry.Value.ToString())
                };

                reward.resources.Add(rw);
            }
        }

        if (attachment.ContainsKey("item"))
        {
            reward.items = new List<ItemReward>();
            Hashtable items = attachment["item"] as Hashtable;
            foreach (DictionaryEntry entry in items)
            {
                // Item keys are parsed as numeric internal IDs, while resource keys stay as names.
                ItemReward ir = new ItemReward()
                {
                    internalID = int.Parse(entry.Key.ToString()),
                    amount = int.Parse(entry.Value.ToString())
                };

                reward.items.Add(ir);
            }
        }

        if (attachment.ContainsKey("gold"))
        {
            reward.goldReward = new GoldReward()
            {
                amount = int.Parse(attachment["gold"].ToString())
            };
        }
    }

	public override void Display()
    {
        if (type == MailType.MAIL_TYPE_SYSTEM_INTEGRAL_REWARD)
        {
            // The integral-reward popup receives the mail's data entry wrapped in a new table
            // under the same "data" key.
            Hashtable param = new Hashtable();
            param.Add("data", data["data"]);
            UIManager.inst.OpenPopup("Activity/ActivityRewardsPopup", new BaseReportPopup.Parameter()
            {
                hashtable = param,mail=this
            });
        }
        else if (type == MailType.MAIL_TYPE_SYSTEM_VERSION)
        {
            UIManager.inst.OpenPopup("Mail/UpdateMailPopup", new BaseReportPopup.Parameter()
            {
                mail = this
            });
        }
        else
        {
            UIManager.inst.OpenPopup("Mail/SystemMailPopup", new BaseReportPopup.Parameter() { mail = this });
        }
        base.Display();
    }

    public class ItemReward
    {
        public int internalID;
        public int amount;
    }

    public class ResourceReward
    {
        public string resourceName;
        public int amount;
    }

    public class GoldReward
    {
        public int amount;
    }

    public class Reward
    {
        public List<ItemReward> items;
        public List<ResourceReward> resources;
        public GoldReward goldReward;
    }

    /// <summary>
    /// Stays null until an ApplyData call finds an attachment.
    /// </summary>
    public Reward reward;
}
