/*
 * Shows the current round's progress toward three reward thresholds, along with the three rewards
 * and their required scores. UpdateUI maps the score onto a bar split into thirds, one third per
 * threshold. Update refreshes the remaining-time label every frame.
 */
using UnityEngine;

public class ActivityStepReward : MonoBehaviour
{
    public UIWidget step1;
    public UIWidget step2;
    public UIWidget stepParent;
    public Icon stepReward1;
    public Icon stepReward2;
    public Icon stepReward3;
    public UIButton helpBtn;
    public UILabel nameLabel;
    public UILabel timeLabel;
    public UIProgressBar progressSlider;
    private DB.TimeLimitActivityData activityData;
    private int requireScore3;
    
    public void UpdateUI(ActivityRewardInfo rewardInfo)
    {
        this.activityData = ActivityManager.Intance.CurrentTimeLimitActivity;
        float percent = 0f;

        // Each score band maps linearly onto its third of the bar. With thresholds 100, 300 and
        // 600, score 50 gives 50/100/3 ≈ 0.167, score 200 gives (100/200 + 1)/3 = 0.5, and score
        // 450 gives 2/3 + (150/300)/3 ≈ 0.833.
        if (this.activityData.currentRoundScore <= rewardInfo.RequireScore_1)
        {
            percent = (float)this.activityData.currentRoundScore / (float)rewardInfo.RequireScore_1;
            percent = percent * 1f / 3f;
        }
        else if (this.activityData.currentRoundScore <= rewardInfo.RequireScore_2)
        {
            percent = (float)(this.activityData.currentRoundScore - rewardInfo.RequireScore_1) / (float)(rewardInfo.RequireScore_2 - rewardInfo.RequireScore_1);
            percent = (1f / 3f) * (percent + 1f);
        }
        else
        {
            // There is no upper clamp here: with the thresholds above, a score of 900 gives 2/3 +
            // (600/300)/3 ≈ 1.333.
            percent = (float)(this.activityData.currentRoundScore - rewardInfo.RequireScore_2) / (float)(rewardInfo.RequireScore_3 - rewardInfo.RequireScore_2);
            percent = (2f / 3f) + (percent * 1f / 3f);
        }

        this.progressSlider.value = percent;

        ItemStaticInfo reward1 = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_1);
        // Each step icon's texts are the threshold formatted by FormatThousands, the item's
        // localized name, and "X" with the amount.
        this.stepReward1.FeedData(new IconData(reward1.ImagePath, new string[]{Utils.FormatThousands(rewardInfo.RequireScore_1.ToString()), reward1.LocName, "X" + rewardInfo.ItemRewardValue_1}));
        
        ItemStaticInfo reward2 = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_2);
        this.stepReward2.FeedData(new IconData(reward2.ImagePath, new string[]{ Utils.FormatThousands(rewardInfo.RequireScore_2.ToString()), reward2.LocName, "X" + rewardInfo.ItemRewardValue_2}));
        
        ItemStaticInfo reward3 = ConfigManager.inst.DB_Items.GetItem(rewardInfo.ItemRewardID_3);
        this.stepReward3.FeedData(new IconData(reward3.ImagePath, new string[]{ Utils.FormatThousands(rewardInfo.RequireScore_3.ToString()), reward3.LocName, "X" + rewardInfo.ItemRewardValue_3}));

        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(activityData.CurrentRound.ActivitySubID);
        ActivityMainInfo mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID);

        nameLabel.text = Utils.XLAT("event_points_target_bonus");
    }
    
    private void Update()
    {
        // Runs every frame, so the label follows the remaining time even when UpdateUI is not
        // called again.
        timeLabel.text = Utils.FormatTime(ActivityManager.Intance.TimeLimiActivityRemainTime, false);
    }

    /// <summary>
    /// Disposes the three step reward icons.
    /// </summary>
    private void OnDispose()
    {
        stepReward1.Dispose();
        stepReward2.Dispose();
        stepReward3.Dispose();
    }
}
