/*
 * Fills a scrolling grid with the rank rewards for the current stage of the time-limit activity,
 * and opens the full stage reward list on request. UpdateUI does its work only once: after a
 * complete build, the inited flag makes later calls return at once. Reward slots 1 to 6 come from
 * the rank reward row of the current sub activity. Each slot with a positive item id gets a clone
 * of a template, template1 for odd slots and template2 for even ones.
 */
using UnityEngine;
using UI;

public class ActivityStageRank : MonoBehaviour {
    public Icon template1, template2;
    public UIGrid grid;
    public UIScrollView scrollView;
    /// <summary>
    /// Set only at the end of a complete build. An early return on a missing reward row leaves it
    /// false, so the next call tries again.
    /// </summary>
    bool inited = false;

    public void UpdateUI()
    {
        if (inited)
            return;

        // The grid is cleared before any lookup, so a missing reward row leaves it empty.
        ClearGrid();
        DB.TimeLimitActivityData activityData = ActivityManager.Intance.CurrentTimeLimitActivity;
        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(activityData.CurrentRound.ActivitySubID);
        // Looks up the row by the sub's internalId, with 1 as the second argument. A null row ends
        // the build with an empty grid.
        ActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_ActivityRankReward.GetRewardInfo(subInfo.internalId, 1);

        if(rewardInfo == null)
        {
            return;
        }
        // A slot with id 0 or less is skipped. For example, ids 5, 0, 7 in slots 1 to 3 give two
        // children, both from template1, because the template follows the slot number and not the
        // child count.
        if(rewardInfo.ItemRewardID_1 > 0)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_1);
            // The icon's two texts are the item's localized name and "X" with the amount, e.g. 10
            // gives "X10".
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
        // Repositions after all children are added. The scroll view reset is delayed 0.01 seconds
        // so it runs after this call, once the grid has been laid out.
        grid.Reposition();

        Utils.ExecuteInSecs(0.01f, () => { scrollView.ResetPosition(); });

        inited = true;
    }

    public void OnViewAllRewardBtnClick()
    {
        // Opens the shared all-rewards popup in stage mode, with isTotalReward false and the stage
        // ranking subtitle.
        TimeLimitAllRewardPopup.Parameter param = new TimeLimitAllRewardPopup.Parameter()
        {
            isTotalReward = false,
            subTitleString = Utils.XLAT("event_stage_ranking_reward")
        };
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", param);
    }

    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
