/*
 * Fills one score requirement row for the fallen knight event. SetData takes a requirement config
 * entry together with the player's own score and alliance score, and then UpdateUI marks each of
 * the two requirements as met or not met. It shows the overall result and packs up to six rewards
 * into icon slots. Reward counts here are strings, unlike the ranking reward row, so they are
 * parsed for the skip check and passed on as text.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallenKnightScoreReqItemRenderer : MonoBehaviour
{

    public UILabel rankRewardNum;
    public UILabel individualPointsReq;
    public UILabel alliancePointsReq;
    public UILabel resultAchieved;
    public UILabel resultUnachieved;
    public GameObject tickIcon1;
    public GameObject tickIcon2;
    public GameObject crossIcon1;
    public GameObject crossIcon2;
    public IconInfo[] itemIconInfos;

    private FallenKnightScoreReqInfo scoreReqInfo;
    /// <summary>
    /// Player's own score, compared against IndividualReqScore.
    /// </summary>
    private long individualScore;
    /// <summary>
    /// Alliance score, compared against AllianceReqScore.
    /// </summary>
    private long allianceScore;
    /// <summary>
    /// Slot index 0 to 5 mapped to the reward item id and count text; rebuilt on every UpdateUI.
    /// </summary>
    private Dictionary<int, RankRewardPair> dicScoreReqInfo = new Dictionary<int, RankRewardPair>();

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
        public string rankRewardCount;
    }

    public void SetData(FallenKnightScoreReqInfo info, long selfScore, long allianceScore)
    {
        scoreReqInfo = info;
        individualScore = selfScore;
        this.allianceScore = allianceScore;

        UpdateUI();
    }

    public void UpdateUI()
    {
        // The reward number shown comes from the score requirement config's id lookup for this
        // entry.
        rankRewardNum.text = string.Format(Utils.XLAT("event_fallen_knight_points_reward"), ConfigManager.inst._DB_FallenKnightScoreReq.GetScoreInfoId(scoreReqInfo));
        individualPointsReq.text = string.Format(Utils.XLAT("event_fallen_knight_required_player_points"), scoreReqInfo.IndividualReqScore);
        alliancePointsReq.text = string.Format(Utils.XLAT("event_fallen_knight_required_alliance_points"), scoreReqInfo.AllianceReqScore);

        // Meeting the requirement exactly counts as met: 400 against a requirement of 400 turns
        // green and shows the first tick. This method only switches icons on, never off.
        if (individualScore >= scoreReqInfo.IndividualReqScore)
        {
            individualPointsReq.color = Color.green;
            tickIcon1.gameObject.SetActive(true);
        }
        else 
        {
            individualPointsReq.color = Color.red;
            crossIcon1.gameObject.SetActive(true);
        }

        if (allianceScore >= scoreReqInfo.AllianceReqScore)
        {
            alliancePointsReq.color = Color.green;
            tickIcon2.gameObject.SetActive(true);
        }
        else 
        {
            alliancePointsReq.color = Color.red;
            crossIcon2.gameObject.SetActive(true);
        }

        // The achieved text needs both requirements met. For example, individual 500 against 400
        // but alliance 1000 against 2000 shows unachieved.
        if (individualScore < scoreReqInfo.IndividualReqScore || allianceScore < scoreReqInfo.AllianceReqScore)
        {
            resultUnachieved.gameObject.SetActive(true);
        }
        else 
        {
            resultAchieved.gameObject.SetActive(true);
        }

        // Cleared first so that Add does not throw on keys 0 to 5 when the row is updated again.
        dicScoreReqInfo.Clear();
        dicScoreReqInfo.Add(0, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_1, rankRewardCount = scoreReqInfo.RankRewardValue_1 });
        dicScoreReqInfo.Add(1, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_2, rankRewardCount = scoreReqInfo.RankRewardValue_2 });
        dicScoreReqInfo.Add(2, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_3, rankRewardCount = scoreReqInfo.RankRewardValue_3 });
        dicScoreReqInfo.Add(3, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_4, rankRewardCount = scoreReqInfo.RankRewardValue_4 });
        dicScoreReqInfo.Add(4, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_5, rankRewardCount = scoreReqInfo.RankRewardValue_5 });
        dicScoreReqInfo.Add(5, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_6, rankRewardCount = scoreReqInfo.RankRewardValue_6 });

        int itemRendererIndex = 0;
        for (int i = 0; i < dicScoreReqInfo.Count; i++)
        {
            // int.Parse throws on a non-numeric count. Empty ids and counts of 0 or less are
            // skipped, and the icons used are packed from the first slot onward, so slots 0 and 2
            // would fill icons 0 and 1.
            if (string.IsNullOrEmpty(dicScoreReqInfo[i].rankRewardName) || int.Parse(dicScoreReqInfo[i].rankRewardCount) <= 0)
            {
                continue;
            }

            IconData data = GetIconData(dicScoreReqInfo[i].rankRewardName, dicScoreReqInfo[i].rankRewardCount);
            // itemIconInfos must have an entry for every reward that is not skipped, up to six.
            itemIconInfos[itemRendererIndex].itemIcon.FeedData(data);
            itemIconInfos[itemRendererIndex].itemName.text = data.contents[0];
            itemIconInfos[itemRendererIndex].itemNumber.text = Utils.FormatThousands(dicScoreReqInfo[i].rankRewardCount.ToString());

            itemIconInfos[itemRendererIndex].itemName.transform.parent.gameObject.SetActive(true);
            itemRendererIndex++;
        }
    }

    // item_id是传config里的ID
    private IconData GetIconData(string item_id, string count)
    {
        // The numeric item id is parsed and looked up in the item config, and the count text is
        // copied into the icon data as it is.
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(int.Parse(item_id));

        IconData data = new IconData();
        data.image = info.ImagePath;
        data.contents = new string[2];
        data.contents[0] = info.LocName;
        data.contents[1] = count;
        return data;
    }
}
