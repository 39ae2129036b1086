/*
 * Holds the per-building state and touch behaviour of a city building: its capability flags, its
 * slot on the city plot, and the shared static record of which building is currently selected.
 * Clicking a building replaces that static selection and raises onBuildingSelected with every
 * flag, so subclasses and other listeners can react. AddActionButton builds the touch-circle
 * button list from the item's level and from its unfinished building, training and research jobs.
 * Once a second, Update re-evaluates whether the upgrade icon and the idle or working effects
 * should show. Level changes go through SetLevel, which is empty here so subclasses can override
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;

public class BuildingController : MonoBehaviour
{

	/// <summary>
	/// Carries every capability flag of the clicked building in a fixed order. OnClick passes the
	/// instance fields in that same order, so a new flag must be added both to this signature and
	/// to that call.
	/// </summary>
	public delegate void OnBuildingSelected(
	bool CanMove, bool CanDeconstruct, bool CanUpgrade, bool CanTrainTroops, bool CanPVEFight,
	bool CanResearch, bool CanHospital, bool CanRally, bool CanReinforce, bool CanTrade, bool CanHero, bool CanWatchtower,
            bool CanDefense, bool IsParadeGround);

	public delegate void OnRefreshCollider();

	public delegate void OnResortBuildings();

	public event OnBuildingSelected onBuildingSelected;

	public event OnResortBuildings onReSortBuildings;

	public event OnRefreshCollider onRefreshCollider;

	/// <summary>
	/// Serializable so its fields can be edited in the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class BuildingStage
	{
		public UITexture mObject;
		public float mScale = 1.2f;
	}

	public const string updateFinishEffectNormal = "fx_jianzhushengji_small";

	public const string updateFinishEffectBig = "fx_jianzhushengji_big";

	/// <summary>
	/// These are inspector defaults for the flags; Start always resets CanMove to false at runtime.
	/// </summary>
	public bool CanMove = true;

	public bool CanDeconstruct = true;

	public bool CanUpgrade = true;

	public bool CanTrainTroops = true;

	public bool CanPVEFight = false;

	public bool CanResearch = false;

	public bool CanHospital = false;

	public bool CanRally = false;

	public bool CanReinforce = false;

	public bool CanTrade = false;

	public bool CanHero = false;

	public bool CanDefense = false;

	public bool CanWatchtower = false;

	public bool IsParadeGround = false;	

	public CityPlotController.PLOT_TYPE mZone;

	public GameObject mLevelNr;

	public GameObject mUpgradeAnim;

	public GameObject mWachtowerWarningAnim;

	public GameObject mCanUpgradeIcon;

	[HideInInspector]
	public long mBuildingID = -1;

	[HideInInspector]
	public CityManager.BuildingItem mBuildingItem;

	/// <summary>
	/// Cached level handed to SetLevel; RefreshStats and UpgradeFinished overwrite it from
	/// mBuildingItem.mLevel.
	/// </summary>
	protected int _level = 1;

	private bool mPressed = false;
	/// <summary>
	/// Seconds accumulated by Update; the periodic checks run each time the total passes 1.
	/// </summary>
	private float _upgradeCheck;

	/// <summary>
	/// Read when a drag is released to decide whether to keep the new slot or roll back to
	/// mLastValidSlotId.
	/// </summary>
	private bool mValidPosition = true;

	/// <summary>
	/// Filled from CityCircleBtnCollection inside AddActionButton, so it is null until the first
	/// call. Subclasses read it only after calling the base method.
	/// </summary>
	protected Dictionary<string, CityCircleBtnPara> CCBPair;

	/// <summary>
	/// Current plot slot. mLastValidSlotId holds the slot to return to if a drag ends at an invalid
	/// position.
	/// </summary>
	int slotID = -1;

	public int SlotID
	{
		get
		{
			return slotID;
		}
	}

	/// <summary>
	/// The selection is static, so only one building across all controllers is selected at a time.
	/// UnselectBuilding clears this field and the two below together.
	/// </summary>
	static GameObject _mSelectedBuilding = null;

	[HideInInspector]
	public static GameObject mSelectedBuilding
	{
		get
		{
			return _mSelectedBuilding;
		}

		set
		{
			_mSelectedBuilding = value;
		}
	}

	static CityManager.BuildingItem _mSelectedBuildingItem = null;

	[HideInInspector]
	public static CityManager.BuildingItem mSelectedBuildingItem
	{
		get
		{
			return _mSelectedBuildingItem;
		}
		
		set
		{
			_mSelectedBuildingItem = value;
		}
	}

	static BuildingController _mSelectedBuildingController = null;

	[HideInInspector]
	public static BuildingController mSelectedBuildingController
	{
		get
		{
			return _mSelectedBuildingController;
		}
		
		set
		{
			_mSelectedBuildingController = value;
		}
	}

	int mLastValidSlotId = -1;

	[HideInInspector]
	public static IEnumerator mGlowCR;

	/// <summary>
	/// Disables moving on every instance whatever the inspector says. The slot rollback in
	/// OnBuildingPressed stays inactive unless CanMove is set true later.
	/// </summary>
	void Start()
	{
		CanMove = false;
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Closes the touch circle and then clears all three static selection fields. OnClick and
	/// SelectBuilding call it before selecting, so the previous circle never stays open.
	/// </summary>
	public static void UnselectBuilding()
	{
		UI.UIManager.inst.CloseCityTouchCircle();

		mSelectedBuilding = null;
		mSelectedBuildingController = null;
		mSelectedBuildingItem = null;
	}

	public void IncLevel()
	{
		++_level;

		SetLevel(_level);
	}

	/// <summary>
	/// Stops at 0 so the level never goes negative, but SetLevel is still called; at level 0 it
	/// receives 0 again.
	/// </summary>
	public void DecLevel()
	{
		if (_level > 0)
		{
			--_level;
		}

		SetLevel(_level);
	}
	
	public virtual void SetLevel(int value)
	{
	}

	/// <summary>
	/// Reacts only while this building is the selected one. A press locks map scrolling and
	/// remembers the current slot; a release unlocks scrolling. If moving is allowed, the release
	/// then either accepts the new slot or snaps back to the remembered one and raises
	/// onReSortBuildings.
	/// </summary>
	private void OnBuildingPressed(bool isPressed)
	{
		if (mSelectedBuilding != gameObject)
		{
			return;
		}

		
		if (isPressed == true)
		{
			// Only the first press of a gesture records the slot, so repeated press events while
			// held cannot overwrite the starting slot with an intermediate one.
			if (mPressed == false)
			{
				mLastValidSlotId = slotID;
			}

			GameDataManager.inst.LockScrolling();
			mPressed = true;
		}
		else
		{
			GameDataManager.inst.UnlockScrolling();

			mPressed = false;

			if (CanMove) {
				if (mValidPosition == true)
					mLastValidSlotId = slotID;
				else {
					slotID = mLastValidSlotId;
					gameObject.transform.position = CityPlotController.GetPlotPos (slotID);

					if (onReSortBuildings != null) {
						onReSortBuildings ();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets both the current slot and the fallback slot, so a later invalid drag returns here.
	/// </summary>
	public void SetMapLocation(int slotid)
	{
		mLastValidSlotId = slotID = slotid;
	}
	
	public bool IsID(long ID)
	{
		if (mBuildingItem != null)
		{
			return mBuildingItem.mID == ID;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// The upgrade animation shows only while the building job exists and is unfinished; a job id
	/// of 0 means there is no job. The cached level is then synced from the item.
	/// </summary>
	public virtual void RefreshStats()
	{
		if (mBuildingItem != null)
		{
			if (mUpgradeAnim != null)
			{
				if (mBuildingItem.mBuildingJobID == 0)
				{
					mUpgradeAnim.SetActive (false);
				}
				else
				{
					JobHandle job = JobManager.Instance.GetJob (mBuildingItem.mBuildingJobID);
					
					if (job != null && !job.IsFinished())
					{
						mUpgradeAnim.SetActive (true);
					}
					else
					{
						mUpgradeAnim.SetActive (false);
					}
				}
			}
			
			_level = mBuildingItem.mLevel;
			
			SetLevel (_level);
		}
	}

	void Update()
	{
		
		if (!GameEngine.IsAvailable)
			return;
		// Adds the frame time and subtracts 1 instead of resetting, so leftover time carries over;
		// for example, 1.03 becomes 0.03. Even after a long frame, the checks run at most once per
		// frame.
		if ((_upgradeCheck += Time.deltaTime) > 1 && mBuildingItem != null)
		{
			_upgradeCheck -= 1;
			// The upgrade icon shows only when the next level's requirements are met and the build
			// queue accepts that level's benefit-adjusted build time. If there is no config row
			// for the next level, the queue counts as full and the icon is hidden.
			bool reqmet = BuildDlg.IsRequirementsOk (mBuildingItem.mType, mBuildingItem.mLevel + 1);
			BuildingInfo binfo = ConfigManager.inst.DB_Building.GetData (mBuildingItem.mType, mBuildingItem.mLevel + 1);
			bool queueNotFull = false;
			if (binfo != null) {
				double buildtime = binfo.Build_Time;
				double calculatedPcetBuildTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData ((int)buildtime,
					                                 "calc_construction_time");
				queueNotFull = !BuildQueueManager.Instance.IsBuildQueueFull (calculatedPcetBuildTime);
			}
			if (null != mCanUpgradeIcon)
				mCanUpgradeIcon.SetActive (reqmet && queueNotFull);
			// Only work buildings manage these effects. Working hides the idle effect and shows
			// the working light, construction hides both, and idle spawns one idle effect if no
			// child of that name exists yet, except for the fortress.
			if ( IsWorkBuilding() )
			{
				if ( IsWorking() )
				{
					ShowWorkingEffect(true);

					//已经工作的不需要显示空闲特效
					Transform idleEffectFound = transform.FindChild("fx_jianzhukongxian");
					// The child lookup checks whether the idle effect is still attached;
					// idleEffect keeps the spawned instance so it can be destroyed.
					if (null!= idleEffectFound && null != idleEffect)
						PrefabManager.Instance.Destroy(idleEffect, true);
				}
				else if ( IsBuilding() )
				{
					ShowWorkingEffect(false);
					//建造中的不需要显示空闲特效
					Transform idleEffectFound = transform.FindChild("fx_jianzhukongxian");
					if (null!= idleEffectFound && null != idleEffect)
						PrefabManager.Instance.Destroy(idleEffect, true);
				}
				else
				{					
					ShowWorkingEffect(false);

					//空闲的需要显示空闲特效
					Transform idleEffectFound = transform.FindChild("fx_jianzhukongxian");
					if (null == idleEffectFound && mBuildingItem.mType != "fortress")
						idleEffect = PrefabManager.Instance.Spawn(CitadelSystem.inst.idleEffectGOB, transform);
				}
			}
		}
	}

	private GameObject idleEffect;

	public const string workingEffect = "fx_decoration_light";
	private void ShowWorkingEffect(bool show)
	{
		var wEffect = Utils.FindChild(gameObject, workingEffect);
		if (null != wEffect)
		{
			wEffect.SetActive(show);
		}
	}

	/// <summary>
	/// Replaces the static selection with this building, then passes every flag to listeners;
	/// several subclasses hook this event to open their own dialogs.
	/// </summary>
	public void OnClick()
	{
		// Input is ignored when buildings are locked or the engine is not available.
		if (GameDataManager.inst.IsBuildingLocked() || !GameEngine.IsAvailable)
			return;

		UnselectBuilding();

		mSelectedBuilding = gameObject;
		mSelectedBuildingItem = mBuildingItem;
		mSelectedBuildingController = this;


		if (onBuildingSelected != null)
		{
			onBuildingSelected(
				CanMove,
				CanDeconstruct,
				CanUpgrade,
				CanTrainTroops,
				CanPVEFight,
				CanResearch,
				CanHospital,
				CanRally,
				CanReinforce,
				CanTrade,
				CanHero,
				CanWatchtower,
				CanDefense,
				IsParadeGround);
		}

		// Removes any hint attached to this building once it is clicked.
		LinkerHub.Instance.DisposeHint(this.transform);
	}

	/// <summary>
	/// Appends touch-circle buttons to ftl in display order. Building info comes first, then
	/// speed-up when busy or upgrade below level 30, then at most one type-specific action chosen
	/// by the first matching flag. Requires mBuildingItem to be set.
	/// </summary>
	public virtual void AddActionButton(ref List<CityCircleBtnPara> ftl)
	{
		bool canLevelUp = (mBuildingItem.mLevel < 30);
		bool haveBuilding = (mBuildingItem.mLevel > 0);

		bool isWorking = false;
		Int64 jobid = mBuildingItem.mBuildingJobID;
		int totalTime = 0;
		// An unfinished building job marks the building busy. Its remaining time is reduced by the
		// free speed-up time, so it can reach zero or below. A deconstruction job also hides type
		// actions by clearing haveBuilding.
		if (jobid > 0)
		{
			var bJob = JobManager.Instance.GetUnfinishedJob(jobid);
			if (bJob != null)
			{
				totalTime = bJob.LeftTime() - CityManager.inst.GetFreeSpeedUpTime();
				isWorking = true;
				var jobEvent = bJob.GetJobEvent();
				if (jobEvent == JobEvent.JOB_BUILDING_DECONSTRUCTION)
				{
					haveBuilding = false;
				}
			}
		}

		bool isTraining = IsTraining();
		// When a training job is unfinished, its remaining time replaces the building job time.
		if (isTraining)
		{
			Int64 trainjobid = mBuildingItem.mTrainingJobID;
			if (trainjobid > 0)
			{
				var tJob = JobManager.Instance.GetUnfinishedJob(trainjobid);
				if (tJob != null)
				{
					totalTime = tJob.LeftTime();
				}
			}
		}
		int needResSve = ItemBag.CalculateCost(totalTime, 0);
		// Research counts only for the university, and its remaining time replaces any earlier
		// value.
		bool isResearching = ResearchManager.inst.CurrentResearch != null && mBuildingItem.mType == "university";
		if (isResearching)
		{
			Int64 researchJobId = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
			JobHandle job = JobManager.Instance.GetJob(researchJobId);
			totalTime = null == job ? 0 : job.LeftTime();
		}
		bool isBusy = isWorking || isTraining || isResearching;

		CCBPair = CityCircleBtnCollection.Instance.CircleBtnPair;
		// build info always is available
		ftl.Add(CCBPair["buildinginfo"]);
		CCBPair["buildinginfo"].isActive = true;

		//Speedup
		if (isBusy)
		{
			// The gold speed-up button is added only when time is left. For the dragon lair,
			// neither speed-up button appears unless dragon data exists.
			if (mBuildingItem.mType == "dragon_lair")
			{
				if (PlayerData.inst.dragonData != null)
				{
					GameObject prefab1 = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment", null) as GameObject;
					var costData = new GoldBoostResAttachment.GBRAData();
					costData.remainTime = totalTime;
					var prefab = prefab1;
					var costData1 = costData;

					var btnPara = new CityCircleBtnPara(AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
						new EventDelegate(CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, null, prefab,
						costData1);
					ftl.Add(CCBPair["actionSpeedup"]);
					if (totalTime > 0)
						ftl.Add(btnPara);
				}
			}
			else
			{
				GameObject prefab = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment", null) as GameObject;

				GoldBoostResAttachment.GBRAData costData = new GoldBoostResAttachment.GBRAData();
				costData.remainTime = totalTime;

				var btnPara = new CityCircleBtnPara(AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
					new EventDelegate(CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, null, prefab, costData);
				ftl.Add(CCBPair["actionSpeedup"]);
				if (totalTime > 0)
					ftl.Add(btnPara);
			}
		}
		else if (canLevelUp)
		{
			ftl.Add(CCBPair["buildingupgrade"]);
			CCBPair["buildingupgrade"].isActive = true;
		}

		//Actions
		if ("stronghold" == mBuildingItem.mType)
		{
			// can show city info
			ftl.Add(CCBPair["cityinfo"]);
			ftl.Add(CCBPair["cityBoost"]);
		}
		else if (CanTrainTroops)
		{
			if (haveBuilding)
			{
				if ("fortress" == mBuildingItem.mType)
				{
					ftl.Add(CCBPair["buildTraps"]);
				}
				else
				{
					ftl.Add(CCBPair["trainTroops"]);
				}
			}
		}
		else if (CanResearch)
		{
			// Research is offered only when the building is not under construction.
			if (haveBuilding && !IsBuilding())
			{
				ftl.Add(CCBPair["research"]);
			}
		}
		else if (CanRally)
		{
			if (haveBuilding)
			{
				ftl.Add(CCBPair["buildingrally"]);
			}
		}
		else if (CanTrade)
		{
			if (haveBuilding)
			{
				ftl.Add(CCBPair["buildingtrade"]);
			}
		}
		else if (CanWatchtower)
		{
			if (haveBuilding)
			{
				ftl.Add(CCBPair["watchtower"]);

			}
		}
	}

	/// <summary>
	/// Makes the same static selection as OnClick but raises no event and clears no hint, so code
	/// can select a building without opening its dialogs.
	/// </summary>
	public void SelectBuilding()
	{
		UnselectBuilding();
		
		mSelectedBuilding = gameObject;
		mSelectedBuildingItem = mBuildingItem;
		mSelectedBuildingController = this;
	}


	public void ShowUpgradeAnim()
	{
		if (mUpgradeAnim != null)
		{
			mUpgradeAnim.SetActive(true);
		}
	}

	internal void HideUpgradeAnim()
	{
		if (mUpgradeAnim != null)
		{
			mUpgradeAnim.SetActive(false);
		}
	}

	public void ShowWatchTowerWarningAnim()
	{
		if (mWachtowerWarningAnim != null)
		{
			mWachtowerWarningAnim.SetActive(true);
		}
	}


	/// <summary>
	/// Hides the upgrade animation and resyncs the level. With isUpgrade it also plays the
	/// completion sound and effect (the big one for the stronghold) and checks tutorial triggers.
	/// It shows the account-binding popup when walls reach level 5.
	/// </summary>
	public void UpgradeFinished(bool isUpgrade)
	{
		if (mUpgradeAnim != null)
		{
			mUpgradeAnim.SetActive(false);
		}
		
		if (mBuildingItem != null)
		{
			_level = mBuildingItem.mLevel;
			
			SetLevel (_level);
		}

		if (isUpgrade)
		{
			AudioManager.Instance.PlaySound("sfx_building_complete");
			if ("stronghold" == mBuildingItem.mType)
			{
				VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + updateFinishEffectBig, transform);
			}
			else
			{
				VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + updateFinishEffectNormal, transform);
			}
			NewTutorial.Instance.CheckTrigger(this);
			
			//显示绑定升级提示
			if ("walls" == mBuildingItem.mType && _level == 5)
			{
				AccountManager.Instance.ShowBindPop();
			}
		}

	}


	/// <summary>
	/// True while a training job is unfinished, or, for the university, while any research is
	/// current.
	/// </summary>
	public bool IsWorking()
	{
		if (mBuildingItem == null)
		{
			return false;
		}
		bool isTraining = IsTraining();
		bool isResearching = ResearchManager.inst.CurrentResearch != null && mBuildingItem.mType == "university";
		var isWorking = isTraining || isResearching;
		return isWorking;
	}

	public bool IsWorkBuilding()
	{
		if (mBuildingItem == null)
		{
			return false;
		}
		if ("barracks" == mBuildingItem.mType || 
			"sanctum" == mBuildingItem.mType ||
			"range" == mBuildingItem.mType ||
			"stables" == mBuildingItem.mType || 
			"workshop" == mBuildingItem.mType ||
			"university" == mBuildingItem.mType ||
			"forge" == mBuildingItem.mType ||
			"fortress" == mBuildingItem.mType)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resource buildings never count as training, whatever training job id their item holds.
	/// </summary>
	public bool IsTraining()
	{
		if (mBuildingItem == null)
		{
			return false;
		}

		if (this is BuildingControllerResource)
		{
			return false;
		}
		bool isTraining = false;
		Int64 jobid = mBuildingItem.mTrainingJobID;
		
		if (jobid > 0)
		{
			var bJob = JobManager.Instance.GetUnfinishedJob(jobid);
			if (bJob != null)
			{
				isTraining = true;
			}
		}

		return isTraining;
	}

	/// <summary>
	/// Checks only the building job id. Because any unfinished job counts, this is also true during
	/// deconstruction.
	/// </summary>
	public bool IsBuilding()
	{
		if (mBuildingItem == null)
		{
			return false;
		}
		bool isBuilding = false;
		Int64 jobid = mBuildingItem.mBuildingJobID;

		if (jobid > 0)
		{
			var bJob = JobManager.Instance.GetUnfinishedJob(jobid);
			if (bJob != null)
			{
				isBuilding = true;
			}
		}
		
		return isBuilding;
	}

	public virtual void OnChanged()
	{
	}
}
