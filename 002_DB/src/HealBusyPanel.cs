/*
 * Shows the progress and gold speed-up cost of a heal that is already running, and lets the player
 * cancel it or finish it with gold. Init records the hospital building that owns the action timer.
 * It then subscribes a per-second handler that ticks the timer display and reprices the speed-up
 * from the job's remaining time. Cancel and speed-up both go through a confirmation popup before a
 * server request is sent. Dispose, also run from OnDestroy, removes the per-second subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class HealBusyPanel : MonoBehaviour
{
	public System.Action OnHealCanceled;

	public TimerHUDUIItem timerHUDUIItem;
	public UILabel goldSpeedUpCostLabel;

	CityManager.BuildingItem BI;

	public void Init()
	{
		// Stored for the tick handler and the speed-up, which read its training job ID; it is null
		// when no hospital action is running.
		BI = CityManager.inst.GetBuildingWithActionTimer("hospital");
		SetWaitState();
	}

	public void Dispose()
	{
		Oscillator.Instance.secondEvent -= OnSecondHandler;
	}

	private void OnDestroy()
	{
		Dispose();
	}

    public void SetWaitState()
    {
		JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_HEALING_TROOPS);
		// With no job, the timer is fed zero time left and zero duration.
		double timeLeft = job == null ? 0 : job.LeftTime();
		double totalTime = job == null ? 0 : job.Duration();
		double baseTime = 0;

        timerHUDUIItem.gameObject.SetActive(true);
		// The job may be null if no heal job exists when this panel is shown.
		timerHUDUIItem.mJobID = job == null ? 0 : job.GetJobID();
		timerHUDUIItem.mFreeTimeSecs = baseTime;
		timerHUDUIItem.SetDetails(Utils.XLAT("time_bar_healing"), string.Empty, TimerType.TIMER_HEAL, timeLeft, totalTime, 1, null, null);
        timerHUDUIItem.gameObject.SetActive(true);
        // Any earlier subscription is removed first, so calling Init repeatedly keeps one handler.
        Oscillator.Instance.secondEvent -= OnSecondHandler;
        Oscillator.Instance.secondEvent += OnSecondHandler;
		// Runs once right away so the price label is filled without waiting for the first tick.
		OnSecondHandler(0);
    }

	private void OnSecondHandler(int timeStamp)
	{
		if (timerHUDUIItem != null)
		{
			timerHUDUIItem.OnUpdate(timeStamp);
		}
		// Without a hospital entry, only the timer display updates.
		if (BI == null) return;
		long jobid = BI.mTrainingJobID;
		JobHandle job = JobManager.Instance.GetUnfinishedJob(jobid);
		if(job != null)
        {
			Hashtable costData = new Hashtable();
			// The price follows the remaining time each second, so the label drops as the heal
			// proceeds.
			costData.Add("time", job.LeftTime());
			int cost = ItemBag.CalculateCost(costData);
			Utils.SetPriceToLabel(goldSpeedUpCostLabel, cost);
        }
	}

    public void OnCancelHealCancel()
    {
	}

    public void OnCanelBtnClick()
    {
		CancelHealConfirmPopup popup = UIManager.inst.OpenPopup("CancelHealConfirmPopup", null) as CancelHealConfirmPopup;
		popup.Init(OnCancelHealConfirmed);
    }

    public void OnCancelHealConfirmed()
	{
		// Re-read at confirmation time because the heal may have finished while the popup was
		// open; if none is running, no request is sent.
		BI = CityManager.inst.GetBuildingWithActionTimer("hospital");
		if (BI != null)
		{
			MessageHub.inst.GetPortByAction("City:cancelHealing").SendRequest(Utils.Hash(
			"city_id", CityManager.inst.GetCityID(),
			"building_id", BI.mID.ToString(),
			"job_id", BI.mTrainingJobID),
			(bool result, object data) =>
			{
				if (result)
				{
				}
			}, true);
		}
	}

    public void OnTimerSpeedUpBtnPressed()
	{
		long uid = BI.mTrainingJobID;

		GoldConsumePopup.Parameter goldparam = new GoldConsumePopup.Parameter();

		Hashtable costData = new Hashtable();
		JobHandle job = JobManager.Instance.GetJob(uid);
        int leftTime = job.LeftTime();
		int fakelefttime = leftTime;
		costData.Add("time", fakelefttime);
		// The cost shown in the popup is based on the time left when the popup opens.
		int cost = ItemBag.CalculateCost(costData);

		goldparam.confirmButtonClickEvent = ConFirmCallBack;
		goldparam.lefttime = leftTime;
		goldparam.goldNum = cost;
		goldparam.freetime = 0;
		goldparam.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", new Dictionary<string, string>{{"num", cost.ToString()}});
		UIManager.inst.OpenPopup("GoldConsumePopup", goldparam);
	}

	private void ConFirmCallBack()
	{
		// The cost is recomputed on confirm, since time has passed since the popup opened; if the
		// job is gone or done, nothing is sent.
		long uid = BI.mTrainingJobID;
		JobHandle job = JobManager.Instance.GetJob(uid);
		int leftTime = job == null ? 0 : job.LeftTime();
		if (leftTime > 0)
		{
			Hashtable costData = new Hashtable();
			costData.Add("time", leftTime);
			int cost = ItemBag.CalculateCost(costData);
			// The speed-up is sent only when the player's gold covers the recomputed cost;
			// otherwise a toast is shown.
			if (cost > PlayerData.inst.hostPlayer.Currency)
			{
				UIManager.inst.toast.Show(ScriptLocalization.Get("toast_insufficient_gold_tip", false));
			}
			else
			{
				Hashtable postData = new Hashtable();
				postData.Add("job_id", uid);
				postData.Add("gold", cost);
				RequestManager.inst.SendRequest("City:speedUpByGold", postData, null, true);
			}
		}
	}
}
