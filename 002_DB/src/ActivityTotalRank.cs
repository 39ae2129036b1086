/*
 * Fills a scrolling grid with the overall ranking rewards and opens the related rank and reward
 * popups. UpdateUI builds the grid once, from the reward row looked up with arguments 0 and 1. For
 * each slot with a positive item id, it adds a clone of template1 for odd slots or template2 for
 * even slots. Each button handler creates a parameter object and opens a popup by its path.
 */
using UnityEngine;
using UI;

public class ActivityTotalRank : MonoBehaviour {
    public Icon template1, template2;
    public UIGrid grid;
    public UIScrollView scrollView;
    /// <summary>
    /// Set after the grid is built. Later UpdateUI calls then do nothing, so the grid keeps the row
    /// as it was on the first call.
    /// </summary>
    bool inited;
    
    public void UpdateUI()
    {
        if (inited)
            return;
        ClearGrid();
        
        // There is no null check here. A missing row makes the first field access throw, after the
        // grid has been cleared and with inited still false.
        ActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_ActivityRankReward.GetRewardInfo(0,1);
        
        // Slots are checked in order 1 to 6. For example, ids in slots 2, 3 and 6 only give three
        // children, from template2, template1 and template2.
        if(rewardInfo.ItemRewardID_1 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_1);
            // Texts are the item's localized name and "X" plus the amount, e.g. 2 gives "X2".
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_1.ToString() }));
        }
        if(rewardInfo.ItemRewardID_2 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template2.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_2);
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_2.ToString() }));
        }
        if(rewardInfo.ItemRewardID_3 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_3);
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_3.ToString() }));
        }
        if(rewardInfo.ItemRewardID_4 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template2.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_4);
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_4.ToString() }));
        }
        if(rewardInfo.ItemRewardID_5 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_5);
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_5.ToString() }));
        }
        if(rewardInfo.ItemRewardID_6 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template2.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_6);
            go.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, "X" + rewardInfo.ItemRewardValue_6.ToString() }));
        }
        grid.Reposition();

        // Delayed by 0.01 seconds so the reset follows the reposition.
        Utils.ExecuteInSecs(0.01f, () => { scrollView.ResetPosition(); });
        
        inited = true;
    }

    public void OnHistoryRankBtnClick()
    {
        // Both rank buttons pass isStepRank false to the same popup path.
        TimeLimitActivityRankPopup.Parameter param = new TimeLimitActivityRankPopup.Parameter();
        param.isStepRank = false;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public void OnStrongestHistoryBtnClick()
    {
        // Same parameter value and popup path as OnHistoryRankBtnClick.
        TimeLimitActivityRankPopup.Parameter param = new TimeLimitActivityRankPopup.Parameter();
        param.isStepRank = false;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public void OnAllRewardBtnClick()
    {
        // Total-reward mode with the overall rankings subtitle. ActivityStageRank opens the same
        // popup with isTotalReward false.
        TimeLimitAllRewardPopup.Parameter param = new TimeLimitAllRewardPopup.Parameter()
        {
            isTotalReward = true,
            subTitleString = Utils.XLAT("event_overall_rankings_name")
        };
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", param);
    }

    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
