/*
 * Dialog for one research level. OnOpen looks the level up by internal id, and UpdateUI fills the
 * icon, the bonus labels, the per-resource shortfall tables and the countdown timer. It then calls
 * UpdateResourceAndBtnStat, which adds the requirement and reward rows to the stats panel and
 * enables its two buttons. OnShow subscribes to research-data and resource-update events, and
 * OnHide and OnClose remove those subscriptions together with the per-second tick. The build,
 * instant, speed-up and cancel handlers post requests through the message hub or request manager.
 * Their callbacks either refresh the dialog or close it.
 */
using UnityEngine;
using System.Collections;
using DB;
using I2.Loc;
using UI;
using System;
using System.Collections.Generic;

public class ResearchDetailDlg : UI.Dialog
{
	public UILabel mCurrentGold;
	public GameObject mBuildingInfoDlg;
	public UITexture researchIcon;
	public GameObject mCancelBuildPopup;
	public UILabel concelPanelContent;
	public UILabel currentBonus;
	public UILabel nextRank;
	public UILabel researchTimeTitle;
	public GameObject nextRankGameObject;
	public GameObject currentRankGameObject;
	public TimerHUDUIItem timerHUDUIItem;
	public GameObject timerGameObject;
	public UILabel speedUpGoldLabel;
	const int ALLOWED_QUEUE = 1;//buidling can only do 1 thing at a time at most.
	private string _refName = string.Empty;
	private string _buildingName = string.Empty;
	private string _buildingIcon = string.Empty;
	private int _level;
	/// <summary>
	/// Level being shown. It is replaced by the next level of the same tech once this one
	/// completes, and when it becomes null the dialog leaves.
	/// </summary>
	private TechLevel techLevel;
	/// <summary>
	/// Gold price covering both time and resources, from UpdateResourceAndBtnStat; it is what
	/// instant research charges.
	/// </summary>
	private int instBuildAmount;
	/// <summary>
	/// Input for ItemBag.CalculateCost. After UpdateResourceAndBtnStat it holds only the
	/// "resources" entry, and it is passed to the lack-of-resource popup as requireRes.
	/// </summary>
	Hashtable itemHT = new Hashtable();
	/// <summary>
	/// Keyed by icon path, valued by how much is missing; cleared and refilled by UpdateUI.
	/// </summary>
	Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);//lack item
	Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);//lack resource
	JobHandle currentJobHandle;
	public UILabel mGoldValue;//buyBtn lable for resource
	/// <summary>
	/// Gold price of the resources alone, without the time part, offered in the lack-of-resource
	/// popup.
	/// </summary>
	private int gold;
	/// <summary>
	/// Mode of the last StartResearch call, read later by GetResearchParam and by
	/// StartResearchCallback when the server answers.
	/// </summary>
	private bool instant;
	public Vector3 nextRankGameObjectNormalPosition;
	
	public class Parameter : UI.Dialog.DialogParameter
	{
		public int techLevelInternalID;
	}
	
	public override void OnOpen (UIControler.UIParameter orgParam = null)
	{
		// orgParam must be a Parameter whose techLevelInternalID is a key in
		// ResearchManager.inst.TechLevels.
		Parameter param = orgParam as Parameter;
		techLevel = ResearchManager.inst.TechLevels[param.techLevelInternalID];
		UpdateUI();
	}
	
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);

		// Without a university the dialog closes with a toast and returns before subscribing, so
		// no handlers are left attached.
		if (CitadelSystem.inst.GetUniversity() == null)
		{
			UIManager.inst.CloseDlg();
			UIManager.inst.toast.Show(Utils.XLAT("vip_tip_build_university_description"));
			return;
		}

		UpdateUI();
		// These subscriptions are removed in both OnHide and OnClose, which keeps every show
		// paired with one removal.
		DBManager.inst.DB_Research.onDataChanged += OnDataChange;
		CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		// Stops the timer's coroutines and drops the tick handler that UpdateUI adds while
		// research runs.
		timerHUDUIItem.StopAllCoroutines();
		Oscillator.Instance.secondEvent -= OnSecondHandler;
		DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		timerHUDUIItem.StopAllCoroutines();
		Oscillator.Instance.secondEvent -= OnSecondHandler;
		DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
	}

	/// <summary>
	/// click close button
	/// </summary>
	public void OnCloseBtnClicked()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnBackBtnClicked()
	{
		UIManager.inst.BackToPreDlg();
	}

	/// <summary>
	/// The amounts passed in are ignored; the refresh reads current values from city data again.
	/// </summary>
	private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
	{
		UpdateResourceAndBtnStat();
	}

	/// <summary>
	/// Reacts to any change in the research records. A change to the shown level moves to the next
	/// level if this one completed, then refreshes, or goes back if no next level exists. A change
	/// to any other record also goes back to the previous dialog.
	/// </summary>
	void OnDataChange(long itemID)
	{
		if (techLevel != null && techLevel.InternalID == (int)itemID)
		{
			if (techLevel.IsCompleted)
			{
				techLevel = ResearchManager.inst.NextTechLevelOfSameTech(techLevel);
			}

			if (techLevel != null)
			{
				timerHUDUIItem.StopAllCoroutines();
				Oscillator.Instance.secondEvent -= OnSecondHandler;
				// Invoke looks the method up by name, so renaming UpdateUI silently breaks this
				// delayed refresh.
				this.Invoke ("UpdateUI", 0.5f);
			}
			else
			{
				UIManager.inst.BackToPreDlg();
			}
		}
		else
		{
			UIManager.inst.BackToPreDlg();
		}
	}

	/// <summary>
	/// Picks the text form by property format. For example, Percent 0.05 gives 5.0 with a percent
	/// sign laid out per the current culture, Seconds 30 gives "30s", Boolean gives True only above
	/// zero, and any other format rounds to a whole number, so 2.6 gives "3".
	/// </summary>
	public string FormattedModifier(PropertyDefinition.FormatType format, float Modifier)
	{
		if(format == PropertyDefinition.FormatType.Percent)
		{
			return string.Format("{0:P1}", Modifier);
		}else if(format == PropertyDefinition.FormatType.Seconds){
			return string.Format("{0}s", Modifier);
		}else if(format == PropertyDefinition.FormatType.Boolean){
			return string.Format("{0}", Modifier > 0.0f);
		}else{
			return string.Format("{0:0}", Modifier);
		}
	}

	public void UpdateUI()
	{
		// Guards the delayed Invoke call, which can arrive after the dialog was hidden.
		if (!this.gameObject.activeSelf)
		{
			return;
		}
		// get new tech level to display dlg
		if (techLevel.IsCompleted)
		{
			techLevel = ResearchManager.inst.NextTechLevelOfSameTech(techLevel);
		}

		// Completing the last level leaves NextTechLevelOfSameTech with nothing, so the dialog
		// closes.
		if (techLevel == null)
		{
			UIManager.inst.CloseDlg();
			return;
		}

		mGoldValue.text = Utils.FormatThousands(GameEngine.Instance.PlayerData.hostPlayer.Currency.ToString());

		currentRankGameObject.SetActive (true);
		nextRankGameObject.SetActive (true);

		BuilderFactory.Instance.HandyBuild (researchIcon, techLevel.Tech.IconPath, null, true);

		// Both bonus labels read only the first effect's format and the manager's values for this
		// level.
		if (techLevel.Effects.Count > 0) {
			currentBonus.text = FormattedModifier (techLevel.Effects [0].Property.Format, ResearchManager.inst.CurrentBonus (techLevel));
		
			nextRank.text = FormattedModifier (techLevel.Effects [0].Property.Format, ResearchManager.inst.NextRank (techLevel));
		} else {
			
		}
		
		researchTimeTitle.text = Utils.XLAT("prop_research_time_percent_name");
		
		if (techLevel.Effects.Count > 0) {
			currentRankGameObject.SetActive (true);
		} else {
			currentRankGameObject.SetActive (false);
		}
		
		

		// The tables are cleared first because the Add calls below throw on a key that is already
		// present.
		m_lackRes.Clear ();
		m_lackitem.Clear ();
		itemHT.Clear();
		int InFluxBuilding = CityManager.inst.GetBuildingsInFlux();
		System.Collections.Hashtable resource = new System.Collections.Hashtable();
		
		CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		
		// For each cost whose resource the city lacks, records the gap under that resource's icon.
		// For example, a food cost of 1000 with 600 in the city stores 400. Costs must list each
		// resource type at most once, or Add throws on the repeated icon key.
		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			switch (techLevel.Costs[i].Key)
			{
			case CityResourceInfo.ResourceType.FOOD:
				resource[ItemBag.ItemType.food] = techLevel.Costs[i].Value;
				// icon and currentResource are declared in this first case and reused by the later
				// cases, since all cases share one switch scope.
				string icon = "Texture/BuildingConstruction/food_icon";
				int currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
				if (currentResource < techLevel.Costs[i].Value)
				{
					m_lackRes.Add(icon, Convert.ToInt32(techLevel.Costs[i].Value - currentResource));
				}
				break;
			case CityResourceInfo.ResourceType.WOOD:
				resource[ItemBag.ItemType.wood] = techLevel.Costs[i].Value;
				icon = "Texture/BuildingConstruction/wood_icon";
				currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
				if (currentResource < techLevel.Costs[i].Value)
				{
					m_lackRes.Add(icon, Convert.ToInt32(techLevel.Costs[i].Value - currentResource));
				}
				break;
			case CityResourceInfo.ResourceType.ORE:
				resource[ItemBag.ItemType.ore] = techLevel.Costs[i].Value;
				icon = "Texture/BuildingConstruction/ore_icon";
				currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
				if (currentResource < techLevel.Costs[i].Value)
				{
					m_lackRes.Add(icon, Convert.ToInt32(techLevel.Costs[i].Value - currentResource));
				}
				break;
			case CityResourceInfo.ResourceType.SILVER:
				resource[ItemBag.ItemType.silver] = techLevel.Costs[i].Value;
				icon = "Texture/BuildingConstruction/silver_icon";
				currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
				if (currentResource < techLevel.Costs[i].Value)
				{
					m_lackRes.Add(icon, Convert.ToInt32(techLevel.Costs[i].Value - currentResource));
				}
				break;
			}
		}
		
		System.Collections.Hashtable data = new System.Collections.Hashtable();
		data["resources"] = resource;
		
		// Reads gold from userData.currency, while mGoldValue above reads hostPlayer.Currency.
		mCurrentGold.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
		//update UI state
		UpdateResourceAndBtnStat();
		
		//update  timer state
		if (techLevel.State == TechLevel.ResearchState.InProgress)
		{
			long currentJobID = ResearchManager.inst.GetJobId(techLevel);
			currentJobHandle = JobManager.Instance.GetJob(currentJobID);
			if (currentJobHandle != null)
			{
				double leftTime_db = currentJobHandle.LeftTime();
				double totalTime_db = currentJobHandle.Duration();
				double cleanFreeTime = 0;
				
				timerGameObject.SetActive(true);
				timerHUDUIItem.mJobID = currentJobID;
				timerHUDUIItem.mFreeTimeSecs = cleanFreeTime;
				timerHUDUIItem.SetDetails("researching", string.Empty, TimerType.TIMER_RESEARCH, leftTime_db, totalTime_db, 1, null, null, false);
				timerHUDUIItem.OnUpdate(0);
				// This subscription is removed again by OnHide, OnClose, OnDataChange and
				// ConFirmCallBack, each before any refresh that could add it again.
				Oscillator.Instance.secondEvent += OnSecondHandler;
			}
		}
		else
		{
			timerGameObject.SetActive(false);
		}

		//hide cancal panel
		mCancelBuildPopup.SetActive(false);
	}
	
	/// <summary>
	/// update resource and button stat
	/// </summary>
	private void UpdateResourceAndBtnStat()
	{
		// Collects only positive costs, keyed by item type, as input for the gold price.
		System.Collections.Hashtable resource = new System.Collections.Hashtable();

		if (techLevel == null) return;

		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			switch (techLevel.Costs[i].Key)
			{
			case CityResourceInfo.ResourceType.FOOD:
				if (techLevel.Costs[i].Value > 0)
				resource.Add(ItemBag.ItemType.food, techLevel.Costs[i].Value);
				break;
			case CityResourceInfo.ResourceType.WOOD:
				if (techLevel.Costs[i].Value > 0)
				resource.Add(ItemBag.ItemType.wood, techLevel.Costs[i].Value);
				break;
			case CityResourceInfo.ResourceType.SILVER:
				if (techLevel.Costs[i].Value > 0)
				resource.Add(ItemBag.ItemType.silver, techLevel.Costs[i].Value);
				break;
			case CityResourceInfo.ResourceType.ORE:
				if (techLevel.Costs[i].Value > 0)
				resource.Add(ItemBag.ItemType.ore, techLevel.Costs[i].Value);
				break;
			}
		}
		
		
		// Prices the full cost first, time plus resources, into instBuildAmount. It then removes
		// "time" so the second call prices the resources alone into gold.
		itemHT.Clear();
		itemHT.Add("time", techLevel.Time);
		itemHT.Add("resources", resource);
		instBuildAmount = ItemBag.CalculateCost(itemHT);
		
		itemHT.Remove("time");
		gold = ItemBag.CalculateCost(itemHT);
		
		int neededTime = techLevel.Time;
		// Both the raw time and the time after the "calc_research_time" benefit calculation go to
		// the stats panel.
		int neededTimeForConstruction = ConfigManager.inst.DB_BenefitCalc.GetFinalData(neededTime, "calc_research_time");
		mBuildingInfoDlg.SetActive (true);
		ConstructionResearchDetailStats CBS = mBuildingInfoDlg.GetComponent<ConstructionResearchDetailStats> ();
		
		// The rank shows one less than the level being displayed, so level 3 of a 10-step tech
		// reads "2/10".
		CBS.SetDetails(techLevel.Tech.Image,
		               (techLevel.Level - 1) + "/" + ResearchManager.inst.GetTechSteps(techLevel.Tech),
		               neededTime,neededTimeForConstruction,
		               instBuildAmount,
		               techLevel.Name,
		               techLevel.Level,
		               techLevel.ID,
		               delegate
		{
			mBuildingInfoDlg.SetActive(false);
			UIManager.inst.CloseDlg();
		});
		
		ArrayList buildButtonList = new ArrayList();
		ArrayList reqButtonList = new ArrayList();
		GameObject targetButton = null;
		bool queue_notEnoughtStat = false; //it means current buildingQ is not available
		// Despite its comment, this stays true until a required building or tech is below its
		// level. Resource costs never clear it.
		bool resource_enoughtStat = true;//it means your resource is not enough
		#region show if everthing is OK
		//1.check queue
		int lastQCount = ResearchManager.inst.CurrentResearch == null ? 0 : 1;
		if (lastQCount >= ALLOWED_QUEUE)
		{
			targetButton = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.QUEUE, null, null, lastQCount, ALLOWED_QUEUE);
			buildButtonList.Add(targetButton);
			queue_notEnoughtStat = true;
			CBS.SetQueueFull();
		}
		//2.check required Buiilding
		for (int i = 0; i < techLevel.RequiredBuildings.Count; i++)
		{
			if (!BuildItemRequirement(techLevel.RequiredBuildings[i], buildButtonList, CBS))
			{
				resource_enoughtStat = false;
			}
		}
		
		
		//3.check required Tech
		for (int i = 0; i < techLevel.RequiredTechs.Count; i++)
		{
			TechLevel temp = ResearchManager.inst.TechLevels[techLevel.RequiredTechs[i]];
			// Requirements pointing at another level of this same tech are skipped, so no row is
			// added for them.
			if (!ResearchManager.inst.IsTheSameTech(temp, techLevel))
			{
			    if (!BuildResearchrequirement(techLevel.RequiredTechs[i], buildButtonList, CBS))
			    {
				    resource_enoughtStat = false;
			    }
			}
		}
		
		//4.check resource
		CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		// These rows only show have-versus-need for each positive cost. They change neither button
		// flag.
		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			int currentResource = 0;
			switch (techLevel.Costs[i].Key)
			{
			case CityResourceInfo.ResourceType.FOOD:
				if (techLevel.Costs[i].Value > 0)
				{
					currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
					targetButton = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.FOOD, null, null, currentResource, techLevel.Costs[i].Value);
					buildButtonList.Add(targetButton);
				}
				break;
			case CityResourceInfo.ResourceType.WOOD:
				if (techLevel.Costs[i].Value > 0)
				{
					currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
					targetButton = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.WOOD, null, null, currentResource, techLevel.Costs[i].Value);
					buildButtonList.Add(targetButton);
				}
				break;
			case CityResourceInfo.ResourceType.SILVER:
				if (techLevel.Costs[i].Value > 0)
				{
					currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
					targetButton = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.SILVER, null, null, currentResource, techLevel.Costs[i].Value);
					buildButtonList.Add(targetButton);
				}
				break;
			case CityResourceInfo.ResourceType.ORE:
				if (techLevel.Costs[i].Value > 0)
				{
					currentResource = (int)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
					targetButton = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.ORE, null, null, currentResource, techLevel.Costs[i].Value);
					buildButtonList.Add(targetButton);
				}
				break;
			}
		}
		
		//update build power
		int addPower = (int)ResearchManager.inst.GetPowerAdded(techLevel);
		targetButton = CBS.AddRewards(ConstructionResearchDetailStats.Rewards.POWER, null, null, techLevel.Power.ToString());
		reqButtonList.Add(targetButton);
		
		//5.check effect
		for (int i = 0; i < Math.Min(1, techLevel.Effects.Count); i++)
		{
			Effect effect = techLevel.Effects[i];
			string title;
			if(techLevel.Tech.ID.Equals("research_troop_scout")){
				title = Utils.XLAT(string.Format("research_troop_scout_{0}_description", techLevel.Level.ToString()));
			}else{
				title = effect.FormattedModifier;
			}
			
			targetButton = CBS.AddRewards(ConstructionResearchDetailStats.Rewards.DEFAULT, null, effect.Property.InternalID.ToString(), title);
			reqButtonList.Add(targetButton);
		}
		
		// Resources are not checked for either button. A shortage is handled later in
		// StartResearch through the lack-of-resource popup.
		CBS.mBuildBtn.isEnabled = techLevel.PlayerHasReqBuildingLevel && techLevel.PlayerHasReqTechLevels && !queue_notEnoughtStat;
		CBS.mInstBuidBtn.isEnabled = resource_enoughtStat && !(techLevel.State == TechLevel.ResearchState.InProgress);
		//the second check for research instant
		if (techLevel.State == TechLevel.ResearchState.InProgress)
		{
			CBS.mBuildBtn.isEnabled = false;
		}
		#endregion
	}
	
	/// <summary>
	/// Looks up the building's config and compares the player's highest level of that building type
	/// against the required level. It adds a row whose icon path is built from the image name, so
	/// "x" gives "Prefab/UI/BuildingPrefab/ui_x_l1". It returns false when the player's level is
	/// below the requirement.
	/// </summary>
	private bool BuildItemRequirement(int internaoId, ArrayList buttons, ConstructionResearchDetailStats CBS)
	{
		bool ret = true;
		BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(internaoId);
		int currentLevelFortargetBuilding = CityManager.inst.GetHighestBuildingLevelFor(buildingInfo.Building_Type);
		if (currentLevelFortargetBuilding < buildingInfo.Building_Lvl)
		{
			ret = false;
		}
		string icon = "Prefab/UI/BuildingPrefab/ui_" + buildingInfo.Building_ImagePath + "_l1";
		GameObject button = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.BUILDING, icon, Utils.XLAT(buildingInfo.Building_LOC_ID), currentLevelFortargetBuilding, buildingInfo.Building_Lvl);
		buttons.Add(button);
		return ret;
	}
	
	
	/// <summary>
	/// Adds a row comparing the tech's current rank with the level required, and returns whether
	/// the rank has reached it. For example, rank 2 against level 3 returns false.
	/// </summary>
	private bool BuildResearchrequirement(int internalID, ArrayList buttons,ConstructionResearchDetailStats CBS)
	{
		TechLevel tempTechLevel = ResearchManager.inst.TechLevels[internalID];
		string icon = tempTechLevel.Tech.IconPath;
		int currentlevel = ResearchManager.inst.Rank(tempTechLevel.Tech);
		GameObject button = CBS.AddRequirement(ConstructionResearchDetailStats.Requirement.TECH, icon, tempTechLevel.Name, currentlevel, tempTechLevel.Level);
		
		buttons.Add(button);
		
		return currentlevel >= tempTechLevel.Level;
	}
	
	#region speed
	
	/// <summary>
	/// Each tick advances the timer and reprices the remaining time in gold for the speed-up label.
	/// </summary>
	private void OnSecondHandler (int timeStamp)
	{
		timerHUDUIItem.OnUpdate(timeStamp);
		
		if(techLevel != null)
		{
			long currentJobID = ResearchManager.inst.GetJobId(techLevel);
			
			Hashtable data = new Hashtable();
			
			JobHandle job_handle = JobManager.Instance.GetJob(currentJobID);
			int leftTime = job_handle.LeftTime();
			int free_time = leftTime;
			data.Add("time", leftTime);
			
			int gold = ItemBag.CalculateCost(data);
			speedUpGoldLabel.text = gold.ToString();
		}
	}
	#endregion
	
	/// <summary>
	/// Prices the job's remaining time at the moment of the press and opens the gold confirmation.
	/// ConFirmCallBack prices it again when confirmed.
	/// </summary>
	public void OnTimerSpeedUpBtnPressed()
	{
		long currentJobID = ResearchManager.inst.GetJobId(techLevel);
		
		GoldConsumePopup.Parameter param = new GoldConsumePopup.Parameter();
		
		Hashtable data = new Hashtable();
		
		JobHandle job_handle = JobManager.Instance.GetJob(currentJobID);
		int leftTime = job_handle.LeftTime();
		int free_time = leftTime;
		data.Add("time", leftTime);
		
		int gold_cost = ItemBag.CalculateCost(data);
		
		param.confirmButtonClickEvent = ConFirmCallBack;
		param.lefttime = leftTime;
		param.goldNum = gold_cost;
		param.freetime = 0;
		Dictionary<string, string> para = new Dictionary<string, string>();
		para.Add("num", gold_cost.ToString());
		param.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", para);
		UIManager.inst.OpenPopup("GoldConsumePopup", param);
	}

	/// <summary>
	/// Drops the tick first, then reprices the remaining time at confirmation. The request is sent
	/// only if time is left. On success, UpdateUI runs and subscribes the tick again if research is
	/// still running.
	/// </summary>
	void ConFirmCallBack()
	{
		Oscillator.Instance.secondEvent -= OnSecondHandler;
		long currentJobID = ResearchManager.inst.GetJobId(techLevel);
		
		JobHandle job_handle = JobManager.Instance.GetJob(currentJobID);
		Hashtable data = new Hashtable();
		int leftTime = job_handle.LeftTime();
		int freetime = 0;
		// freetime is fixed at 0, so the remaining time is charged in full.
		leftTime -= freetime;
		
		if (leftTime > 0)
		{
			data.Add("time", leftTime);
			
			int gold = ItemBag.CalculateCost(data);
			Hashtable postData = new Hashtable();
			postData.Add("job_id", currentJobID);
			postData.Add("gold", gold);
			RequestManager.inst.SendRequest("City:speedUpByGold", postData, (bool arg1, object arg2) => {
				if (arg1)
				{
					UpdateUI();
				}
			}, true);
		}
	}
	#region DWCancalPanel
	/// <summary>
	/// Shows the confirmation panel with this level's name and level number; nothing is sent until
	/// OnCancelYesPressed.
	/// </summary>
	public void OnCancelTimerBtnPressed()
	{
		mCancelBuildPopup.SetActive (true);
		concelPanelContent.text = string.Format("Do you really want to cancel researching {0} Lv.{1}? \n [ff0000]Only half of resource you spent for it will be returned.", techLevel.Name, techLevel.Level);
	}
	
	public void OnCancelYesPressed()
	{
		mCancelBuildPopup.SetActive(false);
		CancelResearch();
	}
	
	public void OnCancelNoPressed()
	{
		mCancelBuildPopup.SetActive(false);
	}
	
	public void OnCancelClosePressed()
	{
		mCancelBuildPopup.SetActive(false);
	}
	#endregion
	
	public void OnBuildPressed()
	{
		StartResearch(false);
	}
	
	/// <summary>
	/// A level already running takes the speed-up path. Otherwise a confirmation for
	/// instBuildAmount starts instant research when confirmed.
	/// </summary>
	public void OnInstBuildPressed()
	{
		if(techLevel.IsInProgress)
		{
			OnTimerSpeedUpBtnPressed();
		} else {
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("num", instBuildAmount.ToString());
			string description = ScriptLocalization.GetWithPara("confirm_gold_spend_research_instant_desc", para);
			
			UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
                {
                confirmButtonClickEvent = delegate() {
					StartResearch(true);
				},
				description = description,
				goldNum = instBuildAmount,
			});
		}
	}

	/// <summary>
	/// Hides this object and opens the research tree for this tech's tree, asking it to keep its
	/// last scroll position.
	/// </summary>
	public void OnBackBtnPressed()
	{
		gameObject.SetActive (false);
		UIManager.inst.OpenDlg("Research/ResearchTreeDlg",  new ResearchTreeDlg.Parameter{
				tree = techLevel.Tech.tree,
				keepLastPositon = true,
			}, true, true, true);
	}

	public void OnInfoBtnPressed()
	{
		ResearchDetailInfoDlg.UIParam uiParam = new ResearchDetailInfoDlg.UIParam ();
		uiParam.techLevel = techLevel;
		UIManager.inst.OpenDlg("Research/ResearchDetailInfoDlg", uiParam, true, true, true);
	}
	
	#region action
	
	/// <summary>
	/// Checks run in order. A missing required building level stops with a toast. Any research
	/// already in progress hands off to the panel's queue speed-up. Unmet costs either send the
	/// instant request at once or open the lack-of-resource popup. Otherwise the request is sent
	/// with instBuildAmount for instant or 0 for normal.
	/// </summary>
	public void StartResearch(bool instant)
	{
		this.instant = instant;

		if (!techLevel.PlayerHasReqBuildingLevel)
		{
			string tip = ScriptLocalization.Get("research_require_level_tip");
			UIManager.inst.toast.Show(tip);
			return;
		}
		
		if (ResearchManager.inst.CurrentResearch != null && ResearchManager.inst.CurrentResearch.IsInProgress)
		{
			
			ConstructionResearchDetailStats CBS = mBuildingInfoDlg.GetComponent<ConstructionResearchDetailStats>();
			CBS.OnQueueSpeedUpConfirmed();
			return;
		}
		
		if (!techLevel.PlayerHasReqCosts)
		{
			if(instant)
			{
				SendRequest(instBuildAmount);
			}else{
				// Only reached when instant is false, so num is always the resource-only gold
				// price.
				int num = instant ? instBuildAmount : gold;
				UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
				                         {
					lackItem = m_lackitem,
					lackRes = m_lackRes,
					requireRes = itemHT,
					action = I2.Loc.ScriptLocalization.Get("research_notenoughresource_tip"),
					gold = num,
					buyResourCallBack = SendRequest,
					title = I2.Loc.ScriptLocalization.Get("research_build_notenoughresource"),
					content = I2.Loc.ScriptLocalization.Get("research_build_notenoughresource_description"),
				});
			}
		}
		else
		{			
			SendRequest(instant ? instBuildAmount : 0);
		}		
	}

	void SendRequest(int gold = 0)
	{
		// Refuses when the player holds less gold than asked; a price of 0 passes for any
		// non-negative balance.
		if(PlayerData.inst.hostPlayer.Currency < gold)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		
		Hashtable postData = GetResearchParam (gold: gold);
		HubPort port = MessageHub.inst.GetPortByAction("Research:startResearch");
		port.SendRequest(postData, (StartResearchCallback));
	}

	/// <summary>
	/// Builds the start payload; "instant" comes from the field set by StartResearch, not from an
	/// argument.
	/// </summary>
	Hashtable GetResearchParam(int gold = 0)
	{
		CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("city_id", city.cityId);
		postData.Add("research_id", techLevel.InternalID);
		postData.Add("instant", instant);
		postData.Add("gold", gold);
		return postData;
	}

	/// <summary>
	/// Same identifying fields as the start payload, without instant or gold.
	/// </summary>
	private void CancelResearch()
	{
		// payload
		CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("city_id", city.cityId);
		postData.Add("research_id", techLevel.InternalID);
		
		HubPort port = MessageHub.inst.GetPortByAction("Research:cancelResearch");
		port.SendRequest(postData, (CancelResearchCallback));
	}

	/// <summary>
	/// On success, instant research refreshes in place, and UpdateUI moves to the next level if
	/// this one is now completed. Normal research closes the dialog. On failure nothing happens.
	/// </summary>
	private void StartResearchCallback(bool ret, object data)
	{
		if (ret)
		{
			if(instant)
			{
				UpdateUI();
			}else{
				UIManager.inst.CloseDlg();
			}
		}
	}

	private void CancelResearchCallback(bool ret, object data)
	{
		// Closes whether or not the server accepted the cancel.
		UIManager.inst.CloseDlg();
	}
	#endregion
}
