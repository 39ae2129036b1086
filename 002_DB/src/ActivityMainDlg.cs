using UI;

/// <summary>
/// The event centre: the time-limited event now running (ActivityManager.CurrentTimeLimitActivity),
/// its name and the player's score in the round, the round's three score targets with their items
/// (ActivityStepReward), the ways to score (ActivityStepRequire), the stage and the overall ranking
/// rewards (ActivityStageRank, ActivityTotalRank). It is opened only while an event runs.
/// </summary>
public class ActivityMainDlg : Dialog
{
	public UILabel titleLabel;
	public UILabel scoreLabel;
	public ActivityStepReward stepReward;
	public ActivityStepRequire stepRequire;
	public ActivityStageRank stageRank;
	public ActivityTotalRank totalRank;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		DB.TimeLimitActivityData activity = ActivityManager.Intance.CurrentTimeLimitActivity;
		ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(activity.CurrentRound.ActivitySubID);
		titleLabel.text = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID).LocalName;
		scoreLabel.text = Utils.FormatThousands(activity.currentRoundScore.ToString());
		stepReward.UpdateUI(activity.CurrentRound.RewardInfo);
		stepRequire.UpdatUI(subInfo.ActivityMainID);
		stageRank.UpdateUI();
		totalRank.UpdateUI();
	}
}
