/*
 * Mail report popup that lists a mail's attached items and gold and lets the player claim them.
 * Init runs on every OnShow: it sets the body text and header texture, runs a SetInfo step keyed
 * on the mail type, builds the reward list, then sets the claim button state. Claiming plays the
 * item collection animation from the attachment and sends the gain request. The button is disabled
 * only after the request reports success, when the mail's attachment status is set to 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;
using UI;

public class BeginnerRewardsPopup : BaseReportPopup {
    public UILabel content;
    public RewardItemComponent ric;
    public UILabel info;
    public GameObject group;
    public GameObject btnCollection;

    /// <summary>
    /// JsonFx fills this shape from the attachment: item ids as string keys mapped to counts, plus
    /// one gold amount that stays 0 when absent.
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
        SetInfo();
        AnalyzeRewards();
        UpdateBtnState();
    }

    void SetInfo()
    {
        // Only the PVE battle report type has a case, and it does nothing. Every other type passes
        // through the switch with no effect.
        switch(this.maildata.type)
        {
            case MailType.MAIL_TYPE_PVE_BATTLE_REPORT:
                break;
        }
    }

    private void AnalyzeRewards()
    {
        // A missing attachment returns before ric is fed, so ric keeps its previous contents.
        Hashtable attachment = param.mail.data["attachment"] as Hashtable;
        if (attachment == null)
        {
            return;
        }

        // The Hashtable is serialized to JSON and read back so that the typed RewardData can be
        // used.
        string s = Utils.Object2Json(attachment);
        RewardData data = JsonReader.Deserialize<RewardData>(s);
        List<IconData> rewards = new List<IconData>();
        if (data.item != null)
        {
            foreach (var kvp in data.item)
            {
                // A non-numeric key makes Int32.Parse throw a FormatException, which stops the
                // list from being built.
                int item_id = System.Int32.Parse(kvp.Key);
                int item_count = kvp.Value;
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
                string image = itemInfo.ImagePath;
                string count = ScriptLocalization.Get(itemInfo.Loc_Name_Id, false);
                // For example, key "1001" with value 4 gives an icon titled with that item's
                // localized name and "X4".
                IconData icon_data = new IconData(image,new string[]{count,"X"+item_count.ToString()});
                rewards.Add(icon_data);
            }
        }

        // Gold is appended last, only when non-zero, shown as "+" plus the amount.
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
            // Clearing and refilling happen only when there are items, and gold never enters the
            // animation.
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
        // 2 is the value a successful claim writes. Any other status keeps the button clickable.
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
        // The animation runs before the request is sent, whatever its outcome.
        CollectRewards();
        PlayerData.inst.mail.API.GainAttachment((int)maildata.category, param.mail.mailID, new System.Action<bool, object>(GainAttachmentCallBack));
    }



    private void GainAttachmentCallBack(bool ok, object obj)
    {
        if (ok)
        {
            // A failed request leaves the status and button unchanged, so the player can try
            // again.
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
