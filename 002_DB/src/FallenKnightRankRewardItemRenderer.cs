/*
 * Fills one ranking reward row for the fallen knight event from a FallenKnightRankRewardInfo
 * config entry. SetData stores the entry and UpdateUI writes everything at once. The title depends
 * on whether the entry is an alliance ranking (Type 0) or an individual ranking (any other type),
 * and the subtitle shows either a single rank or a range of ranks. Up to six reward slots are
 * collected into dicRankReward, and only the usable ones are packed into the icon slots from the
 * start.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallenKnightRankRewardItemRenderer : MonoBehaviour
{
    public UILabel title;
    public UILabel subtitle;
    public IconInfo[] itemIconInfos;

    private FallenKnightRankRewardInfo rankRewardInfo;
    /// <summary>
    /// Slot index 0 to 5 mapped to that slot's reward item id and count; rebuilt on every UpdateUI.
    /// </summary>
    private Dictionary<int, RankRewardPair> dicRankReward = new Dictionary<int, RankRewardPair>();

    [System.Serializable]
    public class IconInfo
    {
        public Icon itemIcon;
        public UILabel itemName;
        public UILabel itemNumber;
    }

    public class RankRewardPair
    {
        public string rankRewardName;
        public long rankRewardCount;
    }

    public void SetData(FallenKnightRankRewardInfo info)
    {
        rankRewardInfo = info;

        UpdateUI();
    }

    public void UpdateUI()
    {
        if (rankRewardInfo.Type == 0)
        {
            title.text = Utils.XLAT("event_fallen_knight_alliance_points_ranking_subtitle");
        }
        else
        {
            title.text = Utils.XLAT("event_fallen_knight_individual_ranking_subtitle");
        }

        // The empty string fills {0}, so RankMin is argument {1} and RankMax is argument {2}. A
        // case such as RankMin 3 and RankMax 3 takes the single-rank text, while 4 and 10 take the
        // range text.
        if (rankRewardInfo.RankMin == rankRewardInfo.RankMax)
        {
            subtitle.text = string.Format("{0}" + Utils.XLAT("event_rank_num"), string.Empty, rankRewardInfo.RankMin);
        }
        else
        {
            subtitle.text = string.Format("{0}" + Utils.XLAT("event_ranks_between_num"), string.Empty, rankRewardInfo.RankMin, rankRewardInfo.RankMax);
        }

        // Clearing first is required, because Add would throw on the keys 0 to 5 when UpdateUI
        // runs a second time.
        dicRankReward.Clear();
        dicRankReward.Add(0, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_1, rankRewardCount = rankRewardInfo.RankRewardValue_1});
        dicRankReward.Add(1, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_2, rankRewardCount = rankRewardInfo.RankRewardValue_2 });
        dicRankReward.Add(2, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_3, rankRewardCount = rankRewardInfo.RankRewardValue_3 });
        dicRankReward.Add(3, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_4, rankRewardCount = rankRewardInfo.RankRewardValue_4 });
        dicRankReward.Add(4, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_5, rankRewardCount = rankRewardInfo.RankRewardValue_5 });
        dicRankReward.Add(5, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_6, rankRewardCount = rankRewardInfo.RankRewardValue_6 });

        int itemRendererIndex = 0;
        for (int i = 0; i < dicRankReward.Count; i++)
        {
            // A slot with no item id or a count of 0 or less is skipped. Because of this,
            // itemRendererIndex can fall behind i: if slots 0 and 2 are set and slot 1 is empty,
            // icon 0 shows slot 0 and icon 1 shows slot 2.
            if (string.IsNullOrEmpty(dicRankReward[i].rankRewardName) || dicRankReward[i].rankRewardCount <= 0)
            {
                continue;
            }
            
            IconData data = GetIconData(dicRankReward[i].rankRewardName, dicRankReward[i].rankRewardCount);
            // itemIconInfos needs at least as many entries as there are usable slots (up to six),
            // otherwise this index runs out of range.
            itemIconInfos[itemRendererIndex].itemIcon.FeedData(data);
            itemIconInfos[itemRendererIndex].itemName.text = data.contents[0];
            itemIconInfos[itemRendererIndex].itemNumber.text = Utils.FormatThousands(dicRankReward[i].rankRewardCount.ToString());

            // The label's parent is the object activated to make this icon slot visible.
            itemIconInfos[itemRendererIndex].itemName.transform.parent.gameObject.SetActive(true);
            itemRendererIndex++;
        }
    }

    // item_id是传config里的ID
    private IconData GetIconData(string item_id,long count)
    {
        // int.Parse throws on an id that is not numeric. The id is looked up in the item config to
        // get its image and localized name.
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(int.Parse(item_id));

        IconData data = new IconData();
        data.image = info.ImagePath;
        data.contents = new string[2];
        data.contents[0] = info.LocName;
        data.contents[1] = count.ToString();
        return data;
    }
}
