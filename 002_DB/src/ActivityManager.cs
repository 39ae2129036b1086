using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;

/// <summary>
/// The events the player takes part in: the time-limited points event and the fallen knight
/// invasion. Both come from the reply to activity:getIntegralActivityState, which this manager
/// reads on its port whoever sent the request, and the knight also from its pushes. The reply holds
/// "activity" (start_time, end_time, score and round: activity_sub_id, start_time, end_time and the
/// round's score targets require_score_N with their items reward_id_N, reward_value_N, N 1 to 3) and
/// "knight" (see KnightActivityData.Decode); a missing or empty "activity" means no event.
/// </summary>
public class ActivityManager
{
	/// <summary>
	/// What an activity entry in a list points at.
	/// </summary>
	public class ActivityData
	{
		public enum Type
		{
			timeLimit,
		}

		public Type type;
		public int timeLimitId;
	}

	/// <summary>
	/// The fallen knight event of the player's alliance. Its waves are the rows of the fallen knight
	/// config in id order: once the alliance starts the invasion (activityTime), each wave comes
	/// after the invade times of the waves before it.
	/// </summary>
	public class KnightActivityData
	{
		public int activityId;
		public int startTime;
		public int endTime;
		public int activityTime;
		public int marchCount;
		public long topScore;
		public bool isActivityForbidden;
		public Hashtable history;
		public Coordinate curCoordinate;
		private bool _finished;

		public bool Decode(Hashtable ht)
		{
			if (ht == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(ht, "activity_id", ref activityId);
			ret |= DatabaseTools.UpdateData(ht, "start_time", ref startTime);
			ret |= DatabaseTools.UpdateData(ht, "end_time", ref endTime);
			ret |= DatabaseTools.UpdateData(ht, "activity_time", ref activityTime);
			ret |= DatabaseTools.UpdateData(ht, "march_count", ref marchCount);
			ret |= DatabaseTools.UpdateData(ht, "top_score", ref topScore);
			ret |= DatabaseTools.UpdateData(ht, "forbidden", ref isActivityForbidden);
			ret |= DatabaseTools.UpdateData(ht, "finished", ref _finished);
			ret |= DatabaseTools.UpdateData(ht, "history", ref history);
			ret |= DatabaseTools.UpdateData(ht, Coordinate.Params.LOCATION_K, ref curCoordinate.K);
			ret |= DatabaseTools.UpdateData(ht, Coordinate.Params.LOCATION_X, ref curCoordinate.X);
			ret |= DatabaseTools.UpdateData(ht, Coordinate.Params.LOCATION_Y, ref curCoordinate.Y);
			return ret;
		}

		public void Finish()
		{
			_finished = true;
		}

		/// <summary>
		/// The alliance has started the invasion.
		/// </summary>
		public bool isActivity
		{
			get { return activityTime > 0; }
		}

		/// <summary>
		/// The server said so, or the last wave's time has run out.
		/// </summary>
		public bool isFinished
		{
			get { return isActivity && (_finished || NetServerTime.inst.ServerTimestamp >= activityTime + GetFallenKnightTotalInvadeTime()); }
		}

		public bool isActivityAbleToStart
		{
			get
			{
				int now = NetServerTime.inst.ServerTimestamp;
				return !isActivity && startTime > 0 && now >= startTime && now < endTime;
			}
		}

		/// <summary>
		/// The alliance's invasion is over while the event may still run.
		/// </summary>
		public bool isActivityOver
		{
			get { return isActivity && isFinished; }
		}

		/// <summary>
		/// The invasion is under way against the player's alliance.
		/// </summary>
		public bool isContainActivity
		{
			get { return isActivity && !isFinished && !isActivityForbidden; }
		}

		private List<FallenKnightMainInfo> Waves
		{
			get { return ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList(); }
		}

		public int GetFallenKnightTotalInvadeTime()
		{
			int total = 0;
			List<FallenKnightMainInfo> waves = Waves;
			for (int i = 0; i < waves.Count; i++)
			{
				total += waves[i].InvadeTime;
			}
			return total;
		}

		/// <summary>
		/// Server time at which the wave (1 for the first) comes.
		/// </summary>
		private int GetWaveAppearTime(int wave)
		{
			int time = activityTime;
			List<FallenKnightMainInfo> waves = Waves;
			for (int i = 0; i < wave - 1 && i < waves.Count; i++)
			{
				time += waves[i].InvadeTime;
			}
			return time;
		}

		/// <summary>
		/// How many waves have come so far; 0 before the invasion starts.
		/// </summary>
		public int GetFallenKnightCurrentWaves()
		{
			if (!isActivity)
				return 0;
			int now = NetServerTime.inst.ServerTimestamp;
			int count = Waves.Count;
			int current = 0;
			while (current < count && GetWaveAppearTime(current + 1) <= now)
			{
				current++;
			}
			return current;
		}

		public int GetFallenKnightRemainedWaves()
		{
			return Waves.Count - GetFallenKnightCurrentWaves();
		}

		/// <summary>
		/// Time left until the next wave, formatted; zero time once no wave is left.
		/// </summary>
		public string GetNextWaveAppearTime()
		{
			int next = GetFallenKnightCurrentWaves() + 1;
			int left = 0;
			if (isActivity && next <= Waves.Count)
			{
				left = Mathf.Max(0, GetWaveAppearTime(next) - NetServerTime.inst.ServerTimestamp);
			}
			return Utils.FormatTime(left, true);
		}

		public string GetCurrentFallenKnightName(int wave)
		{
			List<FallenKnightMainInfo> waves = Waves;
			if (wave < 1 || wave > waves.Count)
				return string.Empty;
			return Utils.XLAT(waves[wave - 1].Name);
		}
	}

	private const string KNIGHT_SHOW_TIME_KEY = "activity_kngith_start_show_time";
	private const string GOLD_SHOW_TIME_KEY = "activity_gold_show_time";

	private static ActivityManager _instance;

	public static ActivityManager Intance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ActivityManager();
			}
			return _instance;
		}
	}

	public event Action onActivityDataUpdate;

	public KnightActivityData knightData = new KnightActivityData();

	private TimeLimitActivityData _timeLimitActivity;

	/// <summary>
	/// Null when no points event is on or it has ended.
	/// </summary>
	public TimeLimitActivityData CurrentTimeLimitActivity
	{
		get
		{
			if (_timeLimitActivity == null || NetServerTime.inst.ServerTimestamp >= _timeLimitActivity.endTime)
				return null;
			return _timeLimitActivity;
		}
	}

	public bool isActivityExist
	{
		get { return CurrentTimeLimitActivity != null; }
	}

	/// <summary>
	/// Seconds left in the current round, 0 without an event.
	/// </summary>
	public int TimeLimiActivityRemainTime
	{
		get
		{
			TimeLimitActivityData activity = CurrentTimeLimitActivity;
			if (activity == null)
				return 0;
			return Mathf.Max(0, activity.CurrentRound.endTime - NetServerTime.inst.ServerTimestamp);
		}
	}

	/// <summary>
	/// When the knight event notice was last shown (the city writes it).
	/// </summary>
	public int loc_knightShowTime
	{
		get { return PlayerPrefs.GetInt(KNIGHT_SHOW_TIME_KEY, 0); }
	}

	/// <summary>
	/// When the points event notice was last shown (the city writes it).
	/// </summary>
	public int loc_goldShowTime
	{
		get { return PlayerPrefs.GetInt(GOLD_SHOW_TIME_KEY, 0); }
	}

	/// <summary>
	/// Listens on the event ports, then loads the current state. Each load listens anew, as a
	/// restart's MessageHub.Dispose drops the listeners; a listener is never added twice.
	/// </summary>
	public void Init()
	{
		Listen(PortType.ACTIVITY_LOAD_DATA, OnActivityData);
		Listen(PortType.PUSH_KNIGHT_START, OnKnightPush);
		Listen(PortType.PUSH_KNIGHT_MARCH_START, OnKnightPush);
		Listen(PortType.PUSH_KNIGHT_FINISH, OnKnightFinish);
		LoadTimeLimitActivityData(null);
	}

	private void Listen(string action, Action<object> handler)
	{
		MessageHub.inst.GetPortByAction(action).RemoveEvent(handler);
		MessageHub.inst.GetPortByAction(action).AddEvent(handler);
	}

	/// <summary>
	/// The callback runs after the reply has been read, and only on success.
	/// </summary>
	public void LoadTimeLimitActivityData(Action callBack)
	{
		MessageHub.inst.GetPortByAction(PortType.ACTIVITY_LOAD_DATA).SendRequest(new Hashtable(), (ret, data) =>
		{
			if (ret && callBack != null)
			{
				callBack();
			}
		}, false);
	}

	/// <summary>
	/// The HUD's events button: with fresh data, the event centre while an event runs, else a toast
	/// that none has started.
	/// </summary>
	public void ShowTimeLimitActivity()
	{
		LoadTimeLimitActivityData(() =>
		{
			if (isActivityExist)
			{
				UI.UIManager.inst.OpenDlg("Activity/ActivityMainDlg", null, true, true, true);
			}
			else
			{
				UI.UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("event_not_started_description", false), null, 4f, false);
			}
		});
	}

	private void OnActivityData(object payload)
	{
		Hashtable ht = payload as Hashtable;
		if (ht == null)
			return;
		if (ht.ContainsKey("activity"))
		{
			_timeLimitActivity = DecodeTimeLimitActivity(ht["activity"] as Hashtable);
		}
		if (ht.ContainsKey("knight"))
		{
			knightData.Decode(ht["knight"] as Hashtable);
		}
		PublishActivityDataUpdate();
	}

	private TimeLimitActivityData DecodeTimeLimitActivity(Hashtable ht)
	{
		if (ht == null || ht.Count == 0)
			return null;
		TimeLimitActivityData activity = new TimeLimitActivityData();
		DatabaseTools.UpdateData(ht, "start_time", ref activity.startTime);
		DatabaseTools.UpdateData(ht, "end_time", ref activity.endTime);
		DatabaseTools.UpdateData(ht, "score", ref activity.currentRoundScore);
		Hashtable round = ht["round"] as Hashtable;
		if (round != null)
		{
			DatabaseTools.UpdateData(round, "activity_sub_id", ref activity.CurrentRound.ActivitySubID);
			DatabaseTools.UpdateData(round, "start_time", ref activity.CurrentRound.startTime);
			DatabaseTools.UpdateData(round, "end_time", ref activity.CurrentRound.endTime);
			ActivityRewardInfo reward = activity.CurrentRound.RewardInfo;
			DatabaseTools.UpdateData(round, "require_score_1", ref reward.RequireScore_1);
			DatabaseTools.UpdateData(round, "require_score_2", ref reward.RequireScore_2);
			DatabaseTools.UpdateData(round, "require_score_3", ref reward.RequireScore_3);
			DatabaseTools.UpdateData(round, "reward_id_1", ref reward.ItemRewardID_1);
			DatabaseTools.UpdateData(round, "reward_value_1", ref reward.ItemRewardValue_1);
			DatabaseTools.UpdateData(round, "reward_id_2", ref reward.ItemRewardID_2);
			DatabaseTools.UpdateData(round, "reward_value_2", ref reward.ItemRewardValue_2);
			DatabaseTools.UpdateData(round, "reward_id_3", ref reward.ItemRewardID_3);
			DatabaseTools.UpdateData(round, "reward_value_3", ref reward.ItemRewardValue_3);
		}
		return activity;
	}

	private void OnKnightPush(object payload)
	{
		knightData.Decode(payload as Hashtable);
		PublishActivityDataUpdate();
	}

	private void OnKnightFinish(object payload)
	{
		knightData.Decode(payload as Hashtable);
		knightData.Finish();
		PublishActivityDataUpdate();
	}

	private void PublishActivityDataUpdate()
	{
		if (onActivityDataUpdate != null)
		{
			onActivityDataUpdate();
		}
	}
}
