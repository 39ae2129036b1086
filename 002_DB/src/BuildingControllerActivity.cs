/*
 * Periodically shows a board on the event building with the current time-limited activity's name
 * and the time until it starts or ends. A once-per-second tick starts a new cycle every 120 to 180
 * seconds and keeps the board visible for the first few seconds of each cycle. Selecting the
 * building loads activity data, then opens the activity dialog or shows a toast.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingControllerActivity : BuildingControllerNew
{
	public const int SHOW_TIME = 5;
	/// <summary>
	/// Length of the current cycle in seconds; each new cycle rerolls it as 120 plus up to 60.
	/// </summary>
	public int UPDATE_TIME_DELAY = 120;

	public Transform activityTextContainer;
	public UILabel activityText;

	private int _updateTime;
	private bool __isShow;

	private void Start()
	{
		onBuildingSelected += OnBuildingSelected;
	}

	private void OnEnable()
	{
		// Subscribed only while enabled, so a disabled building stops toggling its board.
		Oscillator.Instance.secondEvent += OnSecond;
	}

	private void OnDisable()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
	}

	public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);
		ftl.Add(CCBPair["sign"]);
	}

	private void OnBuildingSelected(
	bool CanMove, bool CanDeconstruct, bool CanUpgrade, bool CanTrainTroops, bool CanPVEFight,
	bool CanResearch, bool CanHospital, bool CanRally, bool CanReinforce, bool CanTrade, bool CanHero, bool CanWatchtower,
            bool CanDefense, bool IsParadeGround)
	{
		ActivityManager.Intance.LoadTimeLimitActivityData(LoadDataCallBack);
	}

	private void LoadDataCallBack()
	{
		AudioManager.Instance.PlaySound("sfx_city_click_event_center");
		if (ActivityManager.Intance.isActivityExist)
		{
			UI.UIManager.inst.OpenDlg("Activity/ActivityMainDlg", null, true, true, true);
		}
		else
		{
			string tip = I2.Loc.ScriptLocalization.Get("event_not_started_description", false);
			UI.UIManager.inst.toast.Show(tip, null, 4f, false);
		}
	}

	public void OnSecond(int serverTime)
	{
		// Because _updateTime starts at 0, the first tick already starts a cycle. For example, at
		// server time 1000 the board shows on the ticks from 1000 through 1005.
		if (serverTime - _updateTime > UPDATE_TIME_DELAY)
		{
			_updateTime = serverTime;
			UPDATE_TIME_DELAY = (int)(Random.value * 60f + 120f);
		}

		if (serverTime - _updateTime <= SHOW_TIME)
		{
			ShowBoard();
		}
		else
		{
			HideBoard();
		}
	}

	/// <summary>
	/// Setting it also toggles the board container, so every visibility change goes through this
	/// property.
	/// </summary>
	private bool _isShow
	{
		get
		{
			return __isShow;
		}
		set
		{
			__isShow = value;
			activityTextContainer.gameObject.SetActive(value);
		}
	}

	public void ShowBoard()
	{
		// The text is set once per showing and is not refreshed while the board stays up.
		if (_isShow)
		{
			return;
		}

		DB.TimeLimitActivityData activity = ActivityManager.Intance.CurrentTimeLimitActivity;
		if (activity == null)
		{
			return;
		}

		_isShow = true;
		DB.TimeLimitActivityData.ActivityRoundData round = activity.CurrentRound;
		ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(round.ActivitySubID);
		ActivityMainInfo mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID);

		// Before the start the text counts down to the start, and during the activity it counts
		// down to the end. After the end, neither branch sets the text.
		if (NetServerTime.inst.ServerTimestamp < activity.startTime)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("1", mainInfo.LocalName);
			para.Add("2", Utils.FormatTime1(activity.startTime - NetServerTime.inst.ServerTimestamp));
			para.Add("3", Utils.XLAT("event_scrolling_begin"));
			activityText.text = I2.Loc.ScriptLocalization.GetWithPara("event_scrolling_event_time", para);
		}
		else if (NetServerTime.inst.ServerTimestamp < activity.endTime)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("1", mainInfo.LocalName);
			para.Add("2", Utils.FormatTime1((int)(activity.endTime - NetServerTime.inst.ServerTimestamp)));
			para.Add("3", Utils.XLAT("event_scrolling_finish"));
			activityText.text = I2.Loc.ScriptLocalization.GetWithPara("event_scrolling_event_time", para);
		}
	}

	public void HideBoard()
	{
		if (_isShow)
		{
			_isShow = false;
		}
	}
}
