/*
 * Runs the dialog for the fallen knight alliance event. It switches between an unstarted-or-over
 * view, a start view where officers pick a difficulty and other members see a notice, and an
 * ongoing siege view, depending on the event flags in knightData and whether the player belongs to
 * an alliance. OnShow subscribes to a once-a-second tick and to activity data updates, then OnHide
 * unsubscribes them. Each tick refreshes the countdowns and wave details and can switch panels.
 * The highest difficulty that can be picked comes from comparing the alliance's topScore against
 * the RequireScore entries in config.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UI;

public class ActivityFallenKnightDlg : UI.Dialog
{
	public class Params : DialogParameter
	{
		public int internalId = 0;
	}

	public GameObject AbleToStartR4;
	public GameObject AbleToStartR123;

	public GameObject AbleToStartPanel;
	public GameObject OnGoingPanel;

	public Icon KnightIcon;

	public UILabel EventUnstartLabel;
	public UILabel EventOverLabel;
	public UILabel UnstartOrOverTimeLabel;
	public UILabel StartedOrGoingTimeLabel;
	public UILabel DifficultyLevelLabel;
	public UILabel R4HintInfoLabel;
	public UILabel FallenKnightWaves;
	public UILabel FallenKnightRemainedWaves;
	public UILabel NextFallenKnightAppearTime;
	public UILabel DifficultyHintInfoLabel;
	public UILabel KnightLocationX;
	public UILabel KnightLocationY;
	public UILabel FallenKnightName;
	public UILabel FallenKnightTroopConut;

	int internalId;

	/// <summary>
	/// Chosen difficulty. DecreaseDifficultyLevel keeps it at 1 or more, and
	/// IncreaseDifficultyLevel stops when it equals selectableMaxDifficulty.
	/// </summary>
	int currentDifficultyLevel = 1;
	/// <summary>
	/// Upper limit for the chosen difficulty. It is refreshed only in UpdateCurrentDifficulty,
	/// which runs on the officer path.
	/// </summary>
	int selectableMaxDifficulty = 1;
	long alliancePoints;

	Transform UnStartOrOverParent;
	Transform StartedOrGoingParent;
		
	public override void OnCreate(UIControler.UIParameter orgParam)
	{
		base.OnCreate(orgParam);

		// The parents are cached so each half of the dialog can be shown or hidden as one group.
		UnStartOrOverParent = EventUnstartLabel.transform.parent;
		StartedOrGoingParent = AbleToStartPanel.transform.parent;
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Params p = orgParam as Params;

		if (p != null)
		{
			internalId = p.internalId;
		}

		// The tick runs once right away so the labels are filled before the first second event
		// arrives.
		AddEventHandler();
		ExecuteInSecond();

		ShowKnightTexture();
		ShowFirstEntryPanel();
		ShowSelectableMaxDiff();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		RemoveEventHandler();
	}

	public void ShowFirstEntryPanel()
	{
		// Because && binds tighter than ||, this reads as (active and not finished, or able to
		// start), and in either case not forbidden.
		if ((ActivityManager.Intance.knightData.isActivity && !isInvadeFinished()
		    || ActivityManager.Intance.knightData.isActivityAbleToStart)
		    && !ActivityManager.Intance.knightData.isActivityForbidden 
		    )
		{
			ShowEventStartPanel();
		}
		else
		{
			ShowEventUnstartPanel();
		}
	}

	public void ShowEventUnstartPanel()
	{
		UnStartOrOverParent.gameObject.SetActive(true);
		StartedOrGoingParent.gameObject.SetActive(false);

		// The over label shows for a finished invasion or a forbidden event. Otherwise the
		// not-yet-started label shows.
		if ((ActivityManager.Intance.knightData.isActivity && isInvadeFinished())
		    || ActivityManager.Intance.knightData.isActivityForbidden)
		{
			EventUnstartLabel.gameObject.SetActive(false);
			EventOverLabel.gameObject.SetActive(true);
		}
		else
		{
			EventUnstartLabel.gameObject.SetActive(true);
			EventOverLabel.gameObject.SetActive(false);
		}
	}

	public void ShowEventStartPanel()
	{
		UnStartOrOverParent.gameObject.SetActive(false);
		StartedOrGoingParent.gameObject.SetActive(true);

		// The siege view needs an active, unfinished event and alliance membership. An event that
		// can start but is not active, or a player with no alliance, gets the start panel.
		if (ActivityManager.Intance.knightData.isActivity && !isInvadeFinished() && isJoinedInAlliance())
		{
			ShowOnGoingPanel();
		}
		else
		{
			ShowAbleToStartPanel();
		}
	}

	public void ShowAbleToStartPanel()
	{		
		OnGoingPanel.SetActive(false);
		AbleToStartPanel.SetActive(true);

		// Only members whose title is officer or higher get the R4 panel with difficulty controls.
		// Everyone else sees the R123 panel.
		if(PlayerData.inst.allianceData != null 
			&& PlayerData.inst.allianceData.members != null 
			&& PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null 
			&& PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid).title >= (int)AllianceManager.MemberTitle.officer)
		{
			AbleToStartR4.SetActive(true);
			AbleToStartR123.SetActive(false);

			UpdateCurrentDifficulty();
		}
		else
		{
			AbleToStartR4.SetActive(false);
			AbleToStartR123.SetActive(true);
		}
	}

	public void ShowOnGoingPanel()
	{
		OnGoingPanel.SetActive(true);
		AbleToStartPanel.SetActive(false);
	}

	public void ShowKnightTexture()
	{
		// The knight picture reuses the cavalry_t9 unit image. If that entry is missing, the icon
		// is left unchanged.
		Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData("cavalry_t9");

		if(info != null)
		{
			IconData icondata = new IconData(info.Troop_IMAGE, new string[2]{ string.Empty, string.Empty });
			KnightIcon.FeedData(icondata);
		}
	}

	public void ShowSelectableMaxDiff()
	{
		// Every time the dialog opens, the level resets to the highest one unlocked.
		currentDifficultyLevel = GetSelectableMaxDifficulty();
		DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
	}

	public void BeginToEngage()
	{
		// The confirmation popup receives the difficulty currently picked.
		UIManager.inst.OpenPopup("Activity/StartConfirmationPopup", new ActivityFallenKnightStartPopup.Parameter { difficluty = currentDifficultyLevel });
	}

	public void ViewRewardsBtnPressed()
	{
		UIManager.inst.OpenDlg("Activity/FallenKnightRewardsDetailDlg", null, true, true, true);  
	}

	public void GotoFallenKnightDispatchLocation()
	{
		// The dialog closes before the map jumps to the tile at the knight's current coordinate.
		UIManager.inst.CloseDlg(null);

		LPTile tileInfo = new LPTile();
		tileInfo.k = ActivityManager.Intance.knightData.curCoordinate.K;
		tileInfo.x = ActivityManager.Intance.knightData.curCoordinate.X;
		tileInfo.y = ActivityManager.Intance.knightData.curCoordinate.Y;
		LinkerHub.Instance.LHGotoTile(tileInfo);
	}

	public void OnBattleDetailsBtnClick()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceWarMainDlg", new AllianceWar_MainDlg.Parameter()
		{
			isKnight = true
		},
			true, true, true);
	}

	public void IncreaseDifficultyLevel()
	{
		if(currentDifficultyLevel == selectableMaxDifficulty)
		{
			return;
		}

		currentDifficultyLevel++;
		DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
	}

	public void DecreaseDifficultyLevel()
	{
		// The level steps down and is stepped back up if it falls below 1, so 1 is the floor.
		currentDifficultyLevel--;

		if(currentDifficultyLevel < 1)
		{
			currentDifficultyLevel++;
		}

		DifficultyLevelLabel.text = currentDifficultyLevel.ToString();
	}

	private bool isInvadeFinished()
	{
		// A player with no alliance never counts the invasion as finished.
		return isJoinedInAlliance() && ActivityManager.Intance.knightData.isFinished;
	}

	private bool isJoinedInAlliance()
	{
		return PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null
			&& PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null;
	}
		
	private int GetSelectableMaxDifficulty()
	{
		// The loop stops at the first entry whose RequireScore is not below the score, so the list
		// must be ordered by rising RequireScore. Example: thresholds 0, 1000, 3000 with IDs "1",
		// "2", "3". A score of 1500 passes the first two and falls below 3000, which gives 3-1=2.
		// A score of exactly 1000 gives 2. A score of 5000 falls through to Count, which is 3. An
		// empty list gives 0.
		alliancePoints = ActivityManager.Intance.knightData.topScore;

		List<FallenKnightDifficultInfo> difficultyList = ConfigManager.inst.DB_FallenKnightDifficult.GetFallenKnightDifficultList();

		for(int i = 0; i < difficultyList.Count; i++)
		{
			if(alliancePoints == difficultyList[i].RequireScore)
			{
				return int.Parse(difficultyList[i].ID);
			}
			else if(alliancePoints < difficultyList[i].RequireScore)
			{
				return int.Parse(difficultyList[i].ID) - 1;
			}
		}

		return difficultyList.Count;
	}

	private void UpdateCurrentDifficulty()
	{
		int nextDifficulty;
		long nextScoreRequirement = 0;

		List<FallenKnightDifficultInfo> difficultyList = ConfigManager.inst.DB_FallenKnightDifficult.GetFallenKnightDifficultList();
		selectableMaxDifficulty = GetSelectableMaxDifficulty();

		// Levels start at 1, so the max level used as an index points at the next entry. Example:
		// max 2 with 3 entries reads index 2, which is level 3 and its score. At the top level,
		// nextDifficulty equals max and the max-level hint is shown.
		if (selectableMaxDifficulty < difficultyList.Count)
		{
			nextScoreRequirement = difficultyList[selectableMaxDifficulty].RequireScore;
			nextDifficulty = int.Parse(difficultyList[selectableMaxDifficulty].ID);
		}
		else
		{
			nextDifficulty = selectableMaxDifficulty;
		}

		if (selectableMaxDifficulty < nextDifficulty)
		{
			DifficultyHintInfoLabel.text = string.Format(Utils.XLAT("event_difficulty_description"), 
				selectableMaxDifficulty, nextDifficulty, nextScoreRequirement);
		}
		else
		{
			DifficultyHintInfoLabel.text = string.Format(Utils.XLAT("event_difficulty_max_description"), selectableMaxDifficulty);
		}
	}

	void AddEventHandler()
	{
		// These handlers are removed in OnHide, so a hidden dialog stops reacting to ticks and
		// data changes.
		Oscillator.Instance.secondEvent += ExecuteInSecond;
		ActivityManager.Intance.onActivityDataUpdate += OnActivityDataUpdate;
	}

	void RemoveEventHandler()
	{
		Oscillator.Instance.secondEvent -= ExecuteInSecond;
		ActivityManager.Intance.onActivityDataUpdate -= OnActivityDataUpdate;
	}

	void OnActivityDataUpdate()
	{
		ShowFirstEntryPanel();
	}

	void ExecuteInSecond(int time = 0)
	{
		Dictionary<string, string> para = new Dictionary<string, string>();
		// This is the number of seconds left until the event ends, using server time.
		int leftTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;

		if((ActivityManager.Intance.knightData.isActivity && !isInvadeFinished()
		    || ActivityManager.Intance.knightData.isActivityAbleToStart ) 
		    && !ActivityManager.Intance.knightData.isActivityForbidden )
		{
			if (leftTime > 0)
			{
				if(ActivityManager.Intance.knightData.isActivity && isJoinedInAlliance())
				{
					// During a siege, the countdown targets the activity start plus the total
					// invasion time instead of the event end.
					leftTime = (ActivityManager.Intance.knightData.activityTime + ActivityManager.Intance.knightData.GetFallenKnightTotalInvadeTime()) - NetServerTime.inst.ServerTimestamp;

					// The dictionary key has to match the placeholder used in each localized
					// string: "0" for the siege timer and "1" for the finish timer.
					para.Add("0", Utils.FormatTime((int)leftTime, true));
					StartedOrGoingTimeLabel.text = I2.Loc.ScriptLocalization.GetWithPara("event_fallen_knight_siege_timer", para);
				}
				else
				{
					para.Add("1", Utils.FormatTime((int)leftTime, true));
					StartedOrGoingTimeLabel.text = I2.Loc.ScriptLocalization.GetWithPara("event_finishes_num", para);
				}
			}

			// A tick can switch panels. In that case it returns before the wave and location
			// labels are written.
			if(ActivityManager.Intance.knightData.isActivity && isInvadeFinished())
			{
				ShowEventUnstartPanel();
				return;
			}
			else if(ActivityManager.Intance.knightData.isActivityAbleToStart && !ActivityManager.Intance.knightData.isActivity)
			{
				ShowEventStartPanel();
				return;
			}

			int curInvadeWaves = ActivityManager.Intance.knightData.GetFallenKnightCurrentWaves();

			FallenKnightWaves.text = string.Format(Utils.XLAT("event_fallen_knight_wave_number"), curInvadeWaves);
			// The wave, location, name and troop labels are refreshed every second while the siege
			// view is in place.
			NextFallenKnightAppearTime.text = 
				string.Format(Utils.XLAT("event_fallen_knight_next_wave_timer"),
				ActivityManager.Intance.knightData.GetNextWaveAppearTime());
			FallenKnightRemainedWaves.text = "x" + ActivityManager.Intance.knightData.GetFallenKnightRemainedWaves().ToString();

			KnightLocationX.text = ActivityManager.Intance.knightData.curCoordinate.X.ToString();
			KnightLocationY.text = ActivityManager.Intance.knightData.curCoordinate.Y.ToString();

			FallenKnightName.text = ActivityManager.Intance.knightData.GetCurrentFallenKnightName(curInvadeWaves);

			FallenKnightTroopConut.text = "x" + ActivityManager.Intance.knightData.marchCount.ToString();
		}
		else if (ActivityManager.Intance.knightData.isActivityOver)
		{
			if (leftTime > 0)
			{
				para.Add("1", Utils.FormatTime((int)leftTime, true));
				UnstartOrOverTimeLabel.text = I2.Loc.ScriptLocalization.GetWithPara("event_finishes_num", para);
			}
		}
		else
		{
			// Before the start, the countdown targets startTime. For example, a start 100 seconds
			// ahead shows 100 seconds. Once startTime has passed, the count falls back to endTime.
			leftTime = ActivityManager.Intance.knightData.startTime - NetServerTime.inst.ServerTimestamp;

			if(leftTime < 0)
			{
				leftTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;
			}

			// If this check fails, the rewards timer is shown, and it can be fed a negative
			// leftTime.
			if (leftTime >= 0 && !(ActivityManager.Intance.knightData.isActivity && isInvadeFinished())
			    && !ActivityManager.Intance.knightData.isActivityForbidden)
			{
				para.Add("1", Utils.FormatTime((int)leftTime, true));
				UnstartOrOverTimeLabel.text = I2.Loc.ScriptLocalization.GetWithPara("event_starts_num", para);
			}
			else
			{
				para.Add("0", Utils.FormatTime((int)leftTime, true));
				UnstartOrOverTimeLabel.text = I2.Loc.ScriptLocalization.GetWithPara("event_rewards_timer", para);
			}

			// A forbidden event is forced onto the unstarted-or-over view, which then shows the
			// over label.
			if(ActivityManager.Intance.knightData.isActivityForbidden)
			{
				ShowEventUnstartPanel();
			}
		}
	}
}
