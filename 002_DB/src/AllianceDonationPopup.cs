/*
 * Shows the mail report for an alliance donation ranking. Init fills the mail body, the three
 * place-reward lines and the player's ranking line, then picks which panel and button are visible
 * and whether the claim button is enabled. When the mail body is present, the rank is shown, the
 * attachment is parsed into icon entries for the reward list, and the collect button appears.
 * Without a body, a no-place message and a donate button that opens the alliance tech dialog
 * appear instead. Claiming queues the reward animation from the same attachment and then asks the
 * server to grant it; only a successful reply sets the status to 2 and disables the button.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UI;

public class AllianceDonationPopup : BaseReportPopup
{

    public UILabel content;
    public UILabel firstreward;
    public UILabel secondreward;
    public UILabel thirdreward;
    public UILabel result;

    public RewardItemComponent ric;

    public GameObject btnGroup;
    public GameObject btnDonate;
    public GameObject btnCollection;

    /// <summary>
    /// Runs on every OnShow, so all labels and the layout are rebuilt each time the popup opens.
    /// One dict is reused: its "0" entry is overwritten before each localization call, so each
    /// string receives only its own value.
    /// </summary>
    void Init()
    {
        content.text = param.mail.GetBodyString();
        BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner");
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["0"] = ConfigManager.inst.DB_ConfigADR.GetRewardsContent(1);
        firstreward.text = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_donation_first_place", dict);
        dict["0"] = ConfigManager.inst.DB_ConfigADR.GetRewardsContent(2);
        secondreward.text = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_donation_second_place", dict);
        dict["0"] = ConfigManager.inst.DB_ConfigADR.GetRewardsContent(3);
        thirdreward.text = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_donation_third_place", dict);
        if (param.mail.body != null)
        {
            int rank = 0;
            // The body must hold a "rank" entry; a value that is not an integer leaves rank at 0,
            // and the line then shows place 0.
            int.TryParse(param.mail.body["rank"].ToString(), out rank);
            dict["0"] = rank.ToString();
            result.text = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_donation_ranking_place", dict);
            // Reward icons are built only in the ranked case, matching ArrangeLayout, which shows
            // ric only when the body exists.
            AnalyzeRewards();
        }
        else
        {
            result.text = I2.Loc.ScriptLocalization.Get("mail_subject_donation_ranking_no_place");
        }

        ArrangeLayout();
        UpdateBtnState();
    }

    /// <summary>
    /// Converts the "attachment" hashtable to JSON and back into RewardData so its typed fields can
    /// be read. It builds one IconData per item, then per resource, then one each for fund and
    /// honor when non-zero, in that order, and hands the list to ric. Item counts get an "X" prefix
    /// and the others "+": item count 3 shows "X3", fund 200 shows "+200".
    /// </summary>
    private void AnalyzeRewards()
    {
        Hashtable tmp = param.mail.data["attachment"] as Hashtable;
        if (tmp == null)
        {
            return;
        }
        string jsonString = Utils.Object2Json(tmp);
        RewardData rd = JsonReader.Deserialize<RewardData>(jsonString);
        List<IconData> datas = new List<IconData>();
        if (rd.item != null)
        {
            foreach (var item in rd.item)
            {
                // Item ids arrive as string keys; int.Parse throws if one is not numeric.
                int key = int.Parse(item.Key);
                int count = item.Value;
                ItemStaticInfo data = ConfigManager.inst.DB_Items.GetItem(key);
                string icon = data.ImagePath;
                string name = I2.Loc.ScriptLocalization.Get(data.Loc_Name_Id);
                IconData iconData = new IconData(icon, name, "X" + count.ToString());
                datas.Add(iconData);
            }
        }

        if (rd.resource != null)
        {
            foreach (var res in rd.resource)
            {
                int count = res.Value;
                // Icon path and name key come from the resource key, e.g. "food" gives
                // "Texture/BuildingConstruction/food_icon" and "id_food".
                string icon = "Texture/BuildingConstruction/" + res.Key + "_icon";
                string name = I2.Loc.ScriptLocalization.Get("id_" + res.Key);
                IconData iconData = new IconData(icon, name, "+" + count.ToString());
                datas.Add(iconData);
            }
        }

        if (rd.fund != 0)
        {
            string icon = "Texture/Alliance/alliance_fund";
            string name = I2.Loc.ScriptLocalization.Get("id_fund");
            IconData iconData = new IconData(icon, name, "+" + rd.fund.ToString());
            datas.Add(iconData);
        }

        if (rd.honor != 0)
        {
            string icon = "Texture/Alliance/alliance_honor";
            string name = I2.Loc.ScriptLocalization.Get("id_honor");
            IconData iconData = new IconData(icon, name, "+" + rd.honor.ToString());
            datas.Add(iconData);
        }

        IconListComponentData icd = new IconListComponentData(datas);

        ric.FeedData(icd);
    }

    /// <summary>
    /// Parses the attachment the same way as AnalyzeRewards but fills RewardsCollectionAnimator
    /// instead; fund and honor are not passed on. The animator is cleared only when the attachment
    /// has items, so resources are added to its Ress list without that clear otherwise.
    /// </summary>
    private void CollectRewards()
    {
        Hashtable tmp = param.mail.data["attachment"] as Hashtable;
        if (tmp == null)
        {
            return;
        }
        string jsonString = Utils.Object2Json(tmp);
        RewardData rd = JsonReader.Deserialize<RewardData>(jsonString);
        if (rd.item != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var item in rd.item)
            {
                int key = int.Parse(item.Key);
                int count = item.Value;
                ItemStaticInfo data = ConfigManager.inst.DB_Items.GetItem(key);
                ItemRewardInfo.Data itemData = new ItemRewardInfo.Data();
                itemData.icon = data.ImagePath;
                itemData.count = count;
                RewardsCollectionAnimator.Instance.items.Add(itemData);
            }
        }

        if (rd.resource != null)
        {
            foreach (var res in rd.resource)
            {
                int count = res.Value;
                ResRewardsInfo.Data resData = new ResRewardsInfo.Data();
                resData.count = count;
                // Only "food" and "wood" set rt; any other key leaves rt as the new Data holds it.
                if ("food" == res.Key)
                {
                    resData.rt = ResRewardsInfo.ResType.Food;
                }
                else if ("wood" == res.Key)
                {
                    resData.rt = ResRewardsInfo.ResType.Wood;
                }
                RewardsCollectionAnimator.Instance.Ress.Add(resData);
            }
        }
        // Both collect calls run even when the attachment holds only one kind of reward.
        RewardsCollectionAnimator.Instance.CollectItems(false);
        RewardsCollectionAnimator.Instance.CollectResource(false);
    }

    /// <summary>
    /// Uses the same body test as Init: ranked mails get the reward list and collect button,
    /// unranked mails get the donate button.
    /// </summary>
    private void ArrangeLayout()
    {
        if (param.mail.body != null)
        {
            ric.gameObject.SetActive(true);
            btnDonate.SetActive(false);
            btnCollection.SetActive(true);
        }
        else
        {
            ric.gameObject.SetActive(false);
            btnDonate.SetActive(true);
            btnCollection.SetActive(false);
        }
    }

    private void UpdateBtnState()
    {
        // 2 is the status GainAttachmentCallBack writes after a successful claim, so an already
        // claimed mail opens with the button disabled.
        if (param.mail.attachment_status == 2)
        {
            btnCollection.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            btnCollection.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void OnDonationClicked()
    {
        UIManager.inst.CloseAllPopup(null);
        UIManager.inst.OpenDlg("Alliance/AllianceTechDlg", null, true, true, true);
    }

    /// <summary>
    /// The animation is queued before the request is sent and does not wait for its reply; only the
    /// callback's success path changes the status.
    /// </summary>
    public void OnClaimRewardClicked()
    {
        CollectRewards();
        PlayerData.inst.mail.API.GainAttachment(2, param.mail.mailID, GainAttachmentCallBack);
    }

    void GainAttachmentCallBack(bool ok, object obj)
    {
        if (ok)
        {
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

    /// <summary>
    /// Target shape for the attachment JSON: maps from item id or resource key to count, plus fund
    /// and honor totals, where 0 keeps them out of the icon list.
    /// </summary>
    public class RewardData
    {
        public Dictionary<string, int> item;
        public Dictionary<string, int> resource;
        public long fund;
        public long honor;
    }
}
