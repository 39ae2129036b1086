/*
 * Mail report popup that shows, and lets the player claim, the rewards attached to a mail. OnShow
 * calls Init, which sets the body text and header texture, lists the attachment's items and gold
 * through AnalyzeRewards, and sets the claim button state. Claiming first plays the collection
 * animation from the same attachment and a sound, then asks the mail API to gain the attachment.
 * Only a successful callback sets the mail's attachment status to 2, which disables the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;
using UI;

public class ActivityRewardsPopup : BaseReportPopup {
    public UILabel content;
    public RewardItemComponent ric;
    public GameObject btnCollection;

    /// <summary>
    /// The attachment is deserialized into this type: item maps item ids as strings to counts, and
    /// gold holds a single amount.
    /// </summary>
    public class RewardData
    {
        public Dictionary<string, int> item;
        public int gold;
    }
    void Init()
    {
        content.text = param.mail.GetBodyString();
        BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner");
        AnalyzeRewards();
        UpdateBtnState();
    }

    private void AnalyzeRewards()
    {
        // A missing or non-Hashtable attachment returns before ric is fed. Otherwise the Hashtable
        // is turned into JSON and read back so JsonFx can map it onto RewardData.
        Hashtable attachment = param.mail.data["attachment"] as Hashtable;
        if (attachment == null)
        {
            return;
        }

        string s = Utils.Object2Json(attachment);
        RewardData data = JsonReader.Deserialize<RewardData>(s);
        List<IconData> rewards = new List<IconData>();
        if (data.item != null)
        {
            foreach (var kvp in data.item)
            {
                // Keys are item ids as text, and Int32.Parse throws on a key that is not a number.
                int item_id = System.Int32.Parse(kvp.Key);
                int item_count = kvp.Value;
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
                string image = itemInfo.ImagePath;
                string count = ScriptLocalization.Get(itemInfo.Loc_Name_Id, false);
                // Each item becomes an icon with its localized name and "X" plus the count, e.g. 3
                // of an item shows "X3".
                IconData icon_data = new IconData(image,new string[]{count,"X"+item_count.ToString()});
                rewards.Add(icon_data);
            }
        }

        // Gold gets an icon only when it is non-zero. It is shown as "+" plus the amount, e.g. 500
        // gives "+500", and is placed after all items.
        if (data.gold != 0)
        {
            string image = "Texture/BuildingConstruction/gold_coin";
            string count = ScriptLocalization.Get("id_gold", false);
            IconData icon_data = new IconData(image, new string[] { count, "+" + data.gold.ToString() });
            rewards.Add(icon_data);
        }
        
        IconListComponentData comData = new IconListComponentData(rewards);
        ric.FeedData(comData);
    }
    
    private void CollectRewards()
    {
        Hashtable attachment = param.mail.data["attachment"] as Hashtable;
        if (attachment == null)
        {
            return;
        }

        string s = Utils.Object2Json(attachment);
        RewardData data = JsonReader.Deserialize<RewardData>(s);
        List<IconData> rewards = new List<IconData>();
        if (data.item != null)
        {
            // The animator's list is cleared and refilled only when the attachment has items. Gold
            // is never added to the animation.
            RewardsCollectionAnimator.Instance.Clear();

            foreach (var kvp in data.item)
            {
                int item_id = System.Int32.Parse(kvp.Key);
                int item_count = kvp.Value;
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
                string image = itemInfo.ImagePath;
                ItemRewardInfo.Data item = new ItemRewardInfo.Data();
                item.icon = image;
                item.count = item_count;
                RewardsCollectionAnimator.Instance.items.Add(item);
            }
        }
        
        RewardsCollectionAnimator.Instance.CollectItems();
    }
    
    void UpdateBtnState()
    {
        // Status 2 is the value GainAttachmentCallBack writes after a successful claim. Any other
        // value leaves the button enabled.
        if (param.mail.attachment_status == 2)
        {
            btnCollection.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            btnCollection.GetComponent<UIButton>().isEnabled = true;
        }
    }
    public void OnClaimRewardClicked() 
    {
        // The animation and sound start before the server replies, so they play whatever the
        // outcome of the request.
        CollectRewards();
        AudioManager.Instance.PlaySound("sfx_mail_reward");
        PlayerData.inst.mail.API.GainAttachment((int)maildata.category, param.mail.mailID, new System.Action<bool, object>(GainAttachmentCallBack));
    }



    private void GainAttachmentCallBack(bool ok, object obj)
    {
        if (ok)
        {
            // Written on the mail object itself, which UpdateBtnState reads. A failed request
            // changes nothing, so the button stays usable.
            param.mail.attachment_status = 2;
            UpdateBtnState();
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();

    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

}
