/*
 * Drives a troop-training dialog for one building. On show it works out the building and the list
 * of trainable units, sets the selected unit (TSC), fills a horizontal scroll view of UnitRender
 * items and, shortly afterwards, centers it on that unit. Choosing a unit by dragging, tapping or
 * the side taps swaps TSC and calls UpdateUI. UpdateUI recomputes the affordable count and redraws
 * the lower-right panel in one of four states: a training timer, an upgrade notice, unlock
 * requirements, or cost, time and buttons. Train, instant-train, speed-up and cancel each send a
 * server request. Listeners are attached in OnShow and removed in OnHide.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using UI;
using DB;
using Pathfinding.Serialization.JsonFx;

public class TrainTroopDlg : Dialog
{
	/// <summary>
	/// Input for OnShow. A non-empty UnitID selects that unit and the building is derived from it;
	/// otherwise BuildingID and BuildingType are used directly. unitID starts empty, so the
	/// building path is the default.
	/// </summary>
	public class Parameter : Dialog.DialogParameter
	{
		private string unitID = string.Empty;
		private long buildingID;
		private string buildingType;

		public Parameter() { }

		public string UnitID { get { return unitID; } set { unitID = value; } }
		public long BuildingID { get { return buildingID; } set { buildingID = value; } }
		public string BuildingType { get { return buildingType; } set { buildingType = value; } }
	}

    #region Member Variables
    private const string UNIT_RENDER_PATH = "Prefab/UI/Dialogs/Barracks/Unit_Render";
    
    public UITexture troopClassIcon;
    public UILabel titleLabel;
    public Puppet2DRender puppet2DRender;
    public BarracksResourcesComponent topResources;
    public BarracksResourcesComponent costResources;
    public UIScrollView bottomScrollView;
    public UICenterOnChild uiCenterOnChild;
    public UILabel trainNumLabel;
    public UIInput trainNumInput;
    public UISlider trainSlider;
    public UILabel trainTimeLabel;
    public UILabel goldCostLable;
    public UIBuildingButton trainBtn;
    public UIBuildingButton instantBtn;
    public UILabel unitNameLabel;
    public UILabel unitDescriptionLabel;
    public UILabel ownedNumberLabel;
    public GameObject rightBottomUnlockedGameObject;
    public GameObject rightBottomLockedGameObject;
    public GameObject rightBottomBusyGameOject;
    public UILabel lockedDescriptionLabel;
    public UILabel gotoUpgradeLabel;
    public TimerHUDUIItem timerHUDUIItem;
    public UILabel busyDescriptionLabel;
    public UITexture unitImageTexture;
    public GameObject leftImage;
    public UIInputOnGUI trainCountInput;
    public UIButton moreInfoBtn;
    public GameObject grid;
    public GameObject barrackOwn;
    public GameObject trapOwn;
    public UILabel trapLabelOwn;
    public UILabel trapLabelMax;
    public UISprite unitTrainningSprite;
    public UISprite trapTrainningSprite;
    public UILabel trianLabel;
    public UILabel instanceTrianLabel;
    public UIButton gotoBtn;
    public GameObject renderTemplate;
    
    /// <summary>
    /// Largest count the current resources can pay for, capped at TRAIN_LIMIT and never below 1.
    /// UpdateMaxTrainNum recomputes it, and OnTroopCountInputChange uses it as the fallback when
    /// the typed number overflows an int.
    /// </summary>
    int MAX_TRAIN_NUM_1 = int.MaxValue;
    /// <summary>
    /// Per-unit upper bound taken from TSC.GetTrainLimit. The slider value is always _troopCount /
    /// TRAIN_LIMIT, so every slider conversion scales by this value.
    /// </summary>
    int TRAIN_LIMIT = int.MaxValue;
    
    long buildingID;
    string buildingType;
    string currentUnitID;
    /// <summary>
    /// Statistics of the selected unit. It stays null until OnShow, and nearly every update method
    /// dereferences it.
    /// </summary>
    Unit_StatisticsInfo TSC = null;
    List<UnitRender> unitRenders = new List<UnitRender>();
    
    /// <summary>
    /// Count the player is about to train; the input, slider and button handlers keep it within
    /// 0..TRAIN_LIMIT.
    /// </summary>
    int _troopCount;
    BuildingInfo buildingInfo;
    CancelTrainPopup messageBox;
    BarracksMoreInfoPopup barracksMoreInfoPopup;
    List<Unit_StatisticsInfo> units;
    /// <summary>
    /// Missing items and resources for the current count, refilled by
    /// UpdateRightBottonUnlockedState; OnTrainBtnPressed opens the buy popup when either is
    /// non-empty.
    /// </summary>
    Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);

    UnitRender currentRender;
    UISprite trainningSprite;
    /// <summary>
    /// Requirement table handed to ItemBag. It holds "resources" and, only while the instant cost
    /// is computed, "time".
    /// </summary>
    Hashtable itemHT = new Hashtable();

    Parameter data;
    #endregion
    /// <summary>
    /// True from a unit tap until UICenterOnChild finishes centering (Refresh), so further taps are
    /// ignored while the view moves.
    /// </summary>
    bool isScrollMoving;

    public UILabel goldLabel;
    public Color normalColor;
    /// <summary>
    /// Gold needed to buy only the missing resources, without the time part; passed to the buy
    /// popup.
    /// </summary>
    private int gold;
    /// <summary>
    /// Gold for instant training, which covers both resources and training time.
    /// </summary>
    int instTrainCost;
    /// <summary>
    /// Set by the instant button so InitMaxTrainNumAndTroopCount keeps the chosen count instead of
    /// resetting it to the maximum.
    /// </summary>
    bool instantTrain;

    /// <summary>
    /// Moves the slider continuously while a plus or minus button is held.
    /// </summary>
    ProgressBarTweenProxy proxy = new ProgressBarTweenProxy ();

    /// <summary>
    /// While the user drags the strip, the centered unit is re-evaluated every frame so the
    /// selection follows the finger.
    /// </summary>
    private void Update()
    {
        if (bottomScrollView.isDragging)
        {
            Focus();
        }
    }

    void OnScrollMoving()
    {
        Focus();
    }

    /// <summary>
    /// Selects the render nearest the panel center. Each render position and the panel center are
    /// converted into the panel's local space, and any render within 150 units horizontally that is
    /// not already TSC becomes the selection. Example: render at local x 420, center at 300,
    /// distance 120, so it is selected. If several match in one pass, the last one in the list
    /// wins.
    /// </summary>
    void Focus()
    {
        foreach (UnitRender unit in unitRenders)
        {
            Transform center = bottomScrollView.panel.cachedTransform;
            Vector3[] corners = bottomScrollView.panel.worldCorners;
            Vector3 mainCenter = (corners[2] + corners[0]) * 0.5f;
            Vector3 panelLocalCenter = center.InverseTransformPoint(unit.transform.position);
            Vector3 mainLocalCenter = center.InverseTransformPoint(mainCenter);

            if (Mathf.Abs((panelLocalCenter - mainLocalCenter).x) < 150f && TSC.ID != unit.Unit.ID)
            {
                TSC = unit.Unit;
                onDragStarted();
                currentRender = unit;
                UpdateUI();
            }
        }
    }

    /// <summary>
    /// Cleared while a plus or minus button is held so the input handler does not write back to the
    /// slider the proxy is animating.
    /// </summary>
    bool autoFix = true;

	#region Dialog Lifecycle
	/// <summary>
	/// Renders from an earlier opening are destroyed here, so UpdateUnitRender builds a fresh set
	/// from renderTemplate.
	/// </summary>
	public override void OnOpen(UIParameter param)
	{
		base.OnOpen(param);

		// OnShow reads data without a null check, so the parameter must be a
		// TrainTroopDlg.Parameter.
		data = param as Parameter;

		for (int i = 0; i < unitRenders.Count; i++)
		{
			UnityEngine.Object.Destroy(unitRenders[i].gameObject);
		}
		unitRenders.Clear();
	}
	
	/// <summary>
	/// Order matters: resolve the building and units, add listeners, set TSC, then compute counts
	/// and build the UI. UpdateMaxTrainNum reads TSC's costs, so TSC must be set first.
	/// </summary>
	public override void OnShow(UIParameter param)
	{
        base.OnShow(param);

        instantTrain = false;

		// Unit path: the building is the player's highest-level building of the unit's
		// FromBuildingType. If the unit ID is not found in config, the building fields keep their
		// values from the previous show.
		if (!string.IsNullOrEmpty(data.UnitID))
		{
			Unit_StatisticsInfo tUnitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(data.UnitID);
			if (tUnitInfo != null)
			{
				currentUnitID = data.UnitID;
				units = BarracksManager.Instance.GetAllUnitsCanTrain(tUnitInfo.FromBuildingType);

				int OwnerHighestBuildingLevel = CityManager.inst.GetHighestBuildingLevelFor(tUnitInfo.FromBuildingType);
				buildingInfo = ConfigManager.inst.DB_Building.GetData(tUnitInfo.FromBuildingType, OwnerHighestBuildingLevel);
				// The building ID comes from the city controller that matches the config entry for
				// that level.
				buildingID = CitadelSystem.inst.GetBuildControllerFromBuildingInfo(buildingInfo).mBuildingID;
				buildingType = tUnitInfo.FromBuildingType;
			}
		}
		else
		{
			buildingID = data.BuildingID;
			buildingType = data.BuildingType;
			// Building path: the highest unit the building type can train is preselected, and the
			// building config is read through the city-map entry's typeId.
			currentUnitID = BarracksManager.Instance.HighestUnitIDCanTrainOfBuildingType(buildingType);
			units = BarracksManager.Instance.GetAllUnitsCanTrain(buildingType);
			var buildControllerData = DBManager.inst.DB_CityMap.Get(new CityMapKey() { uid = PlayerData.inst.uid, cityId = PlayerData.inst.cityId, buildingId = buildingID });
            buildingInfo = ConfigManager.inst.DB_Building.GetData(buildControllerData.typeId);
        }
        
		AddEvtListeners();

		TSC = ConfigManager.inst.DB_Unit_Statistics.GetData(currentUnitID);
		InitMaxTrainNumAndTroopCount();
		InitUI();
	}

	/// <summary>
	/// Listeners are removed before the base hide, so no event reaches a hidden dialog.
	/// </summary>
	public override void OnHide(UIParameter param)
	{
		RemoveEvtListeners();
		base.OnHide(param);
	}
	#endregion

	#region NGUI Events
	public void OnBackBtnClick()
	{
		UIManager.inst.BackToPreDlg();
	}

	public void OnGotoUpgradeBtnClick()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnDisplayStateChangeBtnClick()
	{
		BarracksManager.Instance.ChangeDisplayState();
		UpdateDisplayState();
	}

	/// <summary>
	/// A touch less than 100 pixels from the left edge moves to the previous unit (lower index);
	/// any other tap moves to the next one.
	/// </summary>
	public void OnScrollViewClick()
	{
		if (UICamera.currentTouch.pos.x < 100)
		{
			OnScrollViewRightClick();
		}
		else
		{
			OnScrollViewLeftClick();
		}
	}

	/// <summary>
	/// Example: TRAIN_LIMIT 200, count 50 becomes 49 and the slider becomes 0.245; the count stops
	/// at 0.
	/// </summary>
	public void OnSliderSubtractBtnClick()
	{
		_troopCount = Mathf.Max(0, _troopCount - 1);
		trainSlider.value = (float)_troopCount / (float)TRAIN_LIMIT;
		UpdateRightBottom();
	}

	/// <summary>
	/// Holding minus lets the proxy step the slider downward; the count then follows through
	/// OnSliderValueChanged.
	/// </summary>
	public void OnSliderSubtractBtnDown()
	{
		autoFix = false;
		proxy.MaxSize = TRAIN_LIMIT;
		proxy.Slider = trainSlider;
		proxy.Play (-1);
	}

	public void OnSliderSubtractBtnUp()
	{
		autoFix = true;
		proxy.Stop();
	}

	/// <summary>
	/// Parses the typed count. Non-numeric text gives 0 and a value too large for int gives
	/// MAX_TRAIN_NUM_1. The finally block clamps the result to 0..TRAIN_LIMIT and writes the
	/// normalized text back. Example: "abc" becomes 0 and "500" with a limit of 200 becomes 200.
	/// </summary>
	public void OnTroopCountInputChange()
	{   
		int trainNum = 0;
		try
		{
			trainNum = System.Convert.ToInt32(trainNumInput.value);
		}
		catch (System.FormatException ex)
		{
			D.error(ex.Message);
			trainNum = 0;
		}
		catch (System.OverflowException ex)
		{
			D.error(ex.Message);
			trainNum = MAX_TRAIN_NUM_1;
		}
		finally
		{
			_troopCount = Mathf.Clamp(trainNum, 0, TRAIN_LIMIT);
			trainNumInput.value = _troopCount.ToString();
			// The slider is synced only when no plus or minus button is being held.
			if (autoFix)
			{
				trainSlider.value = (float)_troopCount / (float)TRAIN_LIMIT;
			}
		    UpdateRightBottom();
		}
    }

	/// <summary>
	/// Same as the minus button, but capped at TRAIN_LIMIT.
	/// </summary>
	public void OnSliderPlusBtnClick()
	{
		_troopCount = Mathf.Min(TRAIN_LIMIT, _troopCount + 1);
		trainSlider.value = (float)_troopCount / (float)TRAIN_LIMIT;
		UpdateRightBottom();
	}

	public void OnSliderPlusBtnDown()
	{
		autoFix = false;
		proxy.MaxSize = TRAIN_LIMIT;
		proxy.Slider = trainSlider;
		proxy.Play (1);
	}

	public void OnSliderPlusBtnUp()
	{
		autoFix = true;
		proxy.Stop();
    }

    public void OnTimerSpeedUpBtnPressed()
    {
        ConFirmCallBack();
    }

    /// <summary>
    /// Speeds up the building's running training job with gold. The price comes from the job's
    /// remaining time, and the request is refused with a toast when the player's currency is short.
    /// On success the building is collected and the view refreshed. If no unfinished job exists,
    /// nothing happens.
    /// </summary>
    void ConFirmCallBack()
    {
		long jobId = CityManager.inst.GetBuildingFromID(buildingID).mTrainingJobID;
		JobHandle training = JobManager.Instance.GetUnfinishedJob(jobId);
		if(training != null)
		{
			Hashtable jobGasPara = new Hashtable();
			jobGasPara.Add("time", training.LeftTime());
			int goldNum = ItemBag.CalculateCost(jobGasPara);
			
			if (PlayerData.inst.hostPlayer.Currency < goldNum)
			{
				string message = ScriptLocalization.Get("toast_gold_not_enough_train");
				UIManager.inst.toast.Show(message, null, 4.0f, false);
				return;
			}

			Hashtable ht = new Hashtable();
			ht.Add("job_id", jobId);
			ht.Add("gold", goldNum);
			RequestManager.inst.SendRequest("City:speedUpByGold", ht, 
				delegate(bool ret, object param1) 
				{
					if(ret)
					{
						BarracksManager.Instance.CollectBuilding(buildingID, delegate()
							{
								UpdateUI();
							});
					}
				}, true);
		}
    }

    /// <summary>
    /// Opens the cancel confirmation; the fortress gets building wording and every other type gets
    /// training wording. Only the yes button has an action.
    /// </summary>
    public void OnCancelTimerBtnPressed()
    {
        messageBox = PopupManager.Instance.Open<CancelTrainPopup>("CancelTrainConfirmPopup");
        string title = buildingInfo.Type == "fortress" ? "barracks_uppercase_cancel_building" : "barracks_uppercase_cancel_training";
        string description = buildingInfo.Type == "fortress" ? "barracks_cancel_building_description" : "barracks_cancel_training_description";
        string warning = buildingInfo.Type == "fortress" ? "barracks_cancel_building_warning" : "barracks_cancel_training_warning";
        messageBox.Initialize(title, description, warning, "id_uppercase_yes", "id_uppercase_no",
            OnCancelYesPressed, OnCancelNoPressed, buildingID);
    }

    /// <summary>
    /// instantTrain is set before the currency check, so a later refresh keeps the chosen count.
    /// The button is disabled to stop repeat sends, and UpdateBtnState enables it again on a later
    /// refresh of the unlocked state.
    /// </summary>
    public void OnInstantTrainBtnPressed()
    {
        instantTrain = true;

        if (PlayerData.inst.hostPlayer.Currency < instTrainCost)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        
        AudioManager.Instance.PlaySound("sfx_troop_training_start");
        instantBtn.isEnabled = false;

        MessageHub.inst.GetPortByAction("City:trainTroop").SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "building_id", buildingID,
            "class", TSC.ID,
            "count", _troopCount,
            "instant", true),
        delegate (bool bSuccess, object data)
        {
            if (bSuccess)
            {
                BarracksManager.Instance.CollectBuilding(buildingID, delegate ()
                {
                        UpdateUI();
                });
            }
        }, true);
    }

    /// <summary>
    /// When resources or items are missing, the buy popup is opened and SendTrainRequest becomes
    /// its callback, receiving the gold to spend. Otherwise the request is sent at once with 0
    /// gold.
    /// </summary>
    public void OnTrainBtnPressed()
    {
        instantTrain = false;

        AudioManager.Instance.PlaySound("sfx_troop_training_start");

        if (m_lackRes.Count > 0 || m_lackitem.Count > 0)
        {
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
            {
                lackItem = m_lackitem,
                lackRes = m_lackRes,
                requireRes = itemHT,
                action = ScriptLocalization.Get("train_buy_confirm"),
                gold = gold,
                buyResourCallBack = SendTrainRequest,
                title = ScriptLocalization.Get("train_notenoughresource_title"),
                content = ScriptLocalization.Get("train_notenoughresource_description"),
            });
        }
        else
        {
            SendTrainRequest();
        }
    }

    /// <summary>
    /// Sends a non-instant training request for _troopCount units of TSC, paying gold for any
    /// missing resources, and closes the dialog on success.
    /// </summary>
    void SendTrainRequest(int gold = 0)
    {
        if (PlayerData.inst.hostPlayer.Currency < gold)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }

        MessageHub.inst.GetPortByAction("City:trainTroop").SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "building_id", buildingID,
            "class", TSC.ID,
            "count", _troopCount,
            "instant", false,
            "gold", gold),
        delegate (bool bSuccess, object data)
        {
            if (bSuccess)
            {
                UIManager.inst.CloseDlg();
            }
        }, true);
    }

    #endregion

    #region Events
    /// <summary>
    /// Must mirror RemoveEvtListeners. The per-second handler is not added here; UpdateRightBottom
    /// attaches it while training, and RemoveEvtListeners detaches it.
    /// </summary>
    void AddEvtListeners()
    {
        GameEngine.Instance.events.OnResourceCapacityChanged += OnResourceChanged;
       
		bottomScrollView.onDragStarted += onDragStarted;
        trainSlider.onDragFinished += OnSliderDragFinish;
        uiCenterOnChild.onFinished += Refresh;
        bottomScrollView.onMomentumMove += OnScrollMoving;
        DBManager.inst.DB_City.onDataChanged += RefreshTroop;
        DBManager.inst.DB_City.onDataRemoved += UpdateUI;
		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
    }

    void RemoveEvtListeners()
    {
        GameEngine.Instance.events.OnResourceCapacityChanged -= OnResourceChanged;
       
		bottomScrollView.onDragStarted -= onDragStarted;
        trainSlider.onDragFinished -= OnSliderDragFinish;
        uiCenterOnChild.onFinished -= Refresh;
        bottomScrollView.onMomentumMove -= OnScrollMoving;
        DBManager.inst.DB_City.onDataChanged -= RefreshTroop;
        DBManager.inst.DB_City.onDataRemoved -= UpdateUI;
        Oscillator.Instance.secondEvent -= OnSecondHandler;

		// Releases the class icon built by UpdateDisplayState.
		BuilderFactory.Instance.Release(troopClassIcon);

        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
	}
    #endregion

    #region Update UI
    /// <summary>
    /// Resets the panel to a neutral unlocked state with empty labels and both buttons disabled.
    /// Real values only appear after LateCenterOn calls UpdateUI. The action labels use build
    /// wording for the fortress and train wording for everything else.
    /// </summary>
    void InitUI()
    {
        rightBottomUnlockedGameObject.SetActive(true);
        rightBottomBusyGameOject.SetActive(false);
        rightBottomLockedGameObject.SetActive(false);
        moreInfoBtn.isEnabled = true;
        trainNumLabel.text = string.Empty;

        costResources.UpdateCostResources(0, 0, 0, 0);
        goldCostLable.text = string.Empty;

        ownedNumberLabel.text = string.Empty;
        trapOwn.SetActive(false);
        barrackOwn.SetActive(false);

        instantBtn.isEnabled = false;
        trainBtn.isEnabled = false;

        if (buildingInfo.Type == "fortress")
        {
            trianLabel.text = Utils.XLAT("id_uppercase_build");
            instanceTrianLabel.text = Utils.XLAT("id_uppercase_instant_build");
        }
        else
        {
            trianLabel.text = Utils.XLAT("id_uppercase_train");
            instanceTrianLabel.text = Utils.XLAT("id_uppercase_instant_train");
        }

		UpdateUnitRender();
        UpdateDisplayState();
		PositionScrollView();
	}

	/// <summary>
	/// Central refresh after any selection or data change. Open cancel and more-info popups are
	/// closed because they describe the previous state. The troop count is recomputed, which resets
	/// it to the maximum unless instant training is in progress.
	/// </summary>
	void UpdateUI()
	{
        if (messageBox != null && messageBox.gameObject.activeSelf)
        {
            messageBox.Close();
        }

		InitMaxTrainNumAndTroopCount();
		UpdateRightBottom();
		UpdateMoreInfo();
		UpdateTopResource();
		UpdateOwnedLabel();
        UpdateImageTexture();
        UpdateDisplayState();

        if(currentRender!= null)
        {
            currentRender.HighLight();
        }

        if (titleLabel != null)
        {
            titleLabel.text = Utils.XLAT(buildingInfo.Building_LOC_ID);
        }
    }
    
    void UpdateImageTexture()
    {
        puppet2DRender.Release();
        // The last argument is true when the unit is still locked.
        puppet2DRender.Build(TSC.Troop_IMAGE, TSC.Puppet2DAnimPath, BarracksManager.Instance.IsUnitUnlocked(TSC.internalId) == false);
    }

	void PositionScrollView()
	{
		// The delay lets the grid Reposition and the end-of-frame ResetPosition in
		// UpdateUnitRender finish before centering.
		Invoke("LateCenterOn", 0.05f);
	}

	/// <summary>
	/// Centers on the render for currentUnitID and runs the first full UpdateUI. If no render
	/// matches, UpdateUI is not called from here.
	/// </summary>
	void LateCenterOn()
	{
		foreach (UnitRender unit in unitRenders)
		{
			if (unit.Unit.ID == currentUnitID)
			{
				uiCenterOnChild.CenterOn(unit.transform);
				currentRender = unit;
                UpdateUI();
                break;
			}
		}
	}

	void OnScrollViewLeftClick()
	{
		if (uiCenterOnChild.centeredObject != null)
		{
			UnitRender centerRender = uiCenterOnChild.centeredObject.GetComponent<UnitRender>();
			// Clamped to the last shown unit; extra pooled renders beyond units.Count stay hidden.
			// Example: with 5 units, index 3 moves to 4 and index 4 stays at 4. A centered object
			// that is not in the list gives IndexOf −1, which leads to index 0.
			int index = Mathf.Min(units.Count - 1, unitRenders.IndexOf(centerRender) + 1);
			onDragStarted();
			TSC = unitRenders[index].Unit;
			currentRender = unitRenders[index];
            UpdateUI();
            uiCenterOnChild.CenterOn(unitRenders[index].transform);
		}
	}

	void OnScrollViewRightClick()
	{
		if (uiCenterOnChild.centeredObject != null)
		{
			UnitRender centerRender = uiCenterOnChild.centeredObject.GetComponent<UnitRender>();
			// Clamped at 0. A centered object that is not in the list gives −2, which also becomes
			// 0.
			int index = Mathf.Max(0, unitRenders.IndexOf(centerRender) - 1);
			onDragStarted();
			TSC = unitRenders[index].Unit;
			currentRender = unitRenders[index];
			UpdateUI();
			uiCenterOnChild.CenterOn(unitRenders[index].transform);
		}
	}

	/// <summary>
	/// Disables more info and clears every visible highlight; the caller's UpdateUI then highlights
	/// the new currentRender.
	/// </summary>
	void onDragStarted()
	{
		moreInfoBtn.isEnabled = false;
		
		foreach (UnitRender unit in unitRenders)
		{
			if (unit.gameObject.activeSelf)
			{
				unit.UnHighLight();
			}
		}
	}

	/// <summary>
	/// Called when centering finishes. If TSC no longer matches currentUnitID, the centered
	/// render's unit is adopted and more info is enabled again. In every case it clears
	/// isScrollMoving and re-enables the scroll view that OnUnitRenderClick disabled.
	/// </summary>
	void Refresh()
    {
        if (uiCenterOnChild.centeredObject != null && TSC.ID != currentUnitID)
        {
            UnitRender centerRender = uiCenterOnChild.centeredObject.GetComponent<UnitRender>();
            TSC = centerRender.Unit;
            currentUnitID = TSC.ID;
            moreInfoBtn.isEnabled = true;
            bottomScrollView.enabled = true;
        }
        isScrollMoving = false;
        bottomScrollView.enabled = true;
    }

    /// <summary>
    /// Adapter whose signature fits DB_City.onDataChanged; the city ID is ignored.
    /// </summary>
    void RefreshTroop(long cityID = 0)
    {
        UpdateUI();
    }

    /// <summary>
    /// The fortress shows this unit's count from cityTroops plus the total trap count against TSC's
    /// build capacity. Every other type shows the owned count from totalTroops.
    /// </summary>
    void UpdateOwnedLabel()
    {
        if (buildingType == "fortress")
        {
            trapOwn.SetActive(true);
            barrackOwn.SetActive(false);

            int trapsOwned = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.GetTroopsCount(TSC.ID);
            trapLabelOwn.text = Utils.XLAT("barracks_own") + ":" + Utils.FormatThousands(trapsOwned.ToString());

            int maxNum = TSC.GetTapBuildCapacity();
            trapLabelMax.text = Utils.XLAT("id_total") + ":" + Utils.FormatThousands(BarracksManager.Instance.GetTotalTrapNum().ToString()) + "/" + Utils.FormatThousands(maxNum.ToString());
        }
        else
        {
            trapOwn.SetActive(false);
            barrackOwn.SetActive(true);

            int troopsOwned = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).totalTroops.GetTroopsCount(TSC.ID);
            ownedNumberLabel.text = Utils.XLAT("barracks_own") + ":" + Utils.FormatThousands(troopsOwned.ToString());
        }
    }

    /// <summary>
    /// The count defaults to the affordable maximum unless instant training is active. Example for
    /// the fortress: TRAIN_LIMIT 0 makes MAX_TRAIN_NUM_1 equal 1, so the count is reduced to 0.
    /// </summary>
    void InitMaxTrainNumAndTroopCount()
    {
        UpdateMaxTrainNum();
		
		if (!instantTrain)
		{
			_troopCount = MAX_TRAIN_NUM_1;
		}

		if (buildingType == "fortress")
        {
            _troopCount = Mathf.Min(_troopCount, TRAIN_LIMIT);
        }

        trainSlider.value = (float)_troopCount / (float)TRAIN_LIMIT;
	}

    void UpdateTopResource()
    {
        topResources.UpdateOwnedResources();
    }

    /// <summary>
    /// Closes the more-info popup if it is open, since it shows the previous unit.
    /// </summary>
    void UpdateMoreInfo()
    {
        if (barracksMoreInfoPopup != null && barracksMoreInfoPopup.gameObject.activeSelf)
        {
            barracksMoreInfoPopup.OnClose();
        }
    }

    void UpdateDisplayState()
    {
        BarracksDisplayState displayState = BarracksManager.Instance.CurrentDisplayState;

        // The name key is the unit ID followed by "_name".
        unitNameLabel.text = ScriptLocalization.Get(TSC.ID + "_name").ToUpper();
        unitDescriptionLabel.text = ScriptLocalization.Get(TSC.Troop_Class_DES_LOC);
        BuilderFactory.Instance.Build(troopClassIcon, TSC.Troop_Class_ICON_PATH);
    }

    /// <summary>
    /// Reuses pooled renders. All are hidden, the first units.Count are shown and updated, and new
    /// ones are cloned from renderTemplate under grid when the pool is short. Surplus renders stay
    /// hidden. TSC's render is highlighted, the grid is repositioned, and the scroll position is
    /// reset at the end of the frame.
    /// </summary>
    void UpdateUnitRender()
    {
        foreach (UnitRender unit in unitRenders)
        {
            unit.Hide();
        }

        for (int i = 0; i < units.Count; i++)
        {           
            if (i < unitRenders.Count)
            {
                unitRenders[i].Show();
                unitRenders[i].UpdateUI(units[i], buildingID, OnUnitRenderClick, bottomScrollView);
            }
            else
            {
                GameObject unitRender = NGUITools.AddChild(grid, renderTemplate);
                unitRender.SetActive(true);
                UnitRender renderComponent = unitRender.GetComponent<UnitRender>();
                renderComponent.UpdateUI(units[i], buildingID, OnUnitRenderClick, bottomScrollView);
                unitRenders.Add(renderComponent);
            }
            if (units[i].ID == TSC.ID)
            {
                unitRenders[i].HighLight();
            }
        }

        grid.GetComponent<UIGrid>().Reposition();
		Utils.ExecuteAtTheEndOfFrame(() => 
		{
			bottomScrollView.ResetPosition();
		});
    }

    /// <summary>
    /// Ignored while an earlier tap's centering is still running. The scroll view is disabled until
    /// Refresh re-enables it.
    /// </summary>
    private void OnUnitRenderClick(UnitRender render)
    {
        if (!isScrollMoving)
        {
            onDragStarted();
            TSC = render.Unit;
            currentRender = render;
            UpdateUI();
            uiCenterOnChild.CenterOn(render.transform);
            isScrollMoving = true;
            bottomScrollView.enabled = false;
        }
    }

    /// <summary>
    /// The fortress opens the trap popup and every other type opens the barracks popup, both with
    /// the same data.
    /// </summary>
    void OnMoreInfoBtnClick()
    {
        BarracksMoreInfoPopup.Parameter popupData = new BarracksMoreInfoPopup.Parameter();
        popupData.TSC = TSC;
        popupData.buildingID = buildingID;
        popupData.onClose = OnBarracksMoreInfoPopuoClose;

        if (buildingInfo.Type == "fortress")
        {
            UIManager.inst.OpenPopup("TrapMoreInfoPopup", popupData);
        }
        else
        {
            UIManager.inst.OpenPopup("BarracksMoreInfoPopup", popupData);
        }
    }

    void OnBarracksMoreInfoPopuoClose()
    {
        trainCountInput.enabled = true;
        Refresh();
    }

    /// <summary>
    /// A resource change can change both the affordable count and the lack lists, so the
    /// lower-right panel is rebuilt.
    /// </summary>
    void OnResourceChanged(string resourceType, int delta)
    {
        topResources.UpdateOwnedResources();
        UpdateRightBottom();
    }

    /// <summary>
    /// For each resource with a positive per-unit cost, owned divided by cost limits the count, and
    /// the smallest limit wins. Example: food 1000 at 30 each gives 33, wood 500 at 20 each gives
    /// 25, so the result is 25. A unit with no costs keeps int.MaxValue until the train-limit cap.
    /// The final Max makes the result at least 1 even when nothing is affordable.
    /// </summary>
    void UpdateMaxTrainNum()
    {
		CityData city = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        MAX_TRAIN_NUM_1 = System.Int32.MaxValue;

        long woodOwned = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long silverOwned = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        long foodOwned = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long oreOwned = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);

        float Num_By_Food = TSC.BenefitCostFood(1) > 0 ? foodOwned / TSC.BenefitCostFood(1) : 0;
        float Num_By_Silver = TSC.BenefitCostSilver(1) > 0 ? silverOwned / TSC.BenefitCostSilver(1) : 0;
        float Num_By_Wood = TSC.BenefitCostWood(1) > 0 ? woodOwned / TSC.BenefitCostWood(1) : 0;
        float Num_By_Ore = TSC.BenefitCostOre(1) > 0 ? oreOwned / TSC.BenefitCostOre(1) : 0;


        if (TSC.BenefitCostFood(1) > 0 && Num_By_Food < MAX_TRAIN_NUM_1)
            MAX_TRAIN_NUM_1 = Mathf.FloorToInt(Num_By_Food);

        if (TSC.BenefitCostWood(1) > 0 && Num_By_Wood < MAX_TRAIN_NUM_1)
            MAX_TRAIN_NUM_1 = Mathf.FloorToInt(Num_By_Wood);

        if (TSC.BenefitCostSilver(1) > 0 && Num_By_Silver < MAX_TRAIN_NUM_1)
            MAX_TRAIN_NUM_1 = Mathf.FloorToInt(Num_By_Silver);

        if (TSC.BenefitCostOre(1) > 0 && Num_By_Ore < MAX_TRAIN_NUM_1)
            MAX_TRAIN_NUM_1 = Mathf.FloorToInt(Num_By_Ore);

        if (MAX_TRAIN_NUM_1 < 1)
        {
            MAX_TRAIN_NUM_1 = 0;
        }

        TRAIN_LIMIT = TSC.GetTrainLimit();
        if (MAX_TRAIN_NUM_1 > TRAIN_LIMIT)
        {
            MAX_TRAIN_NUM_1 = TRAIN_LIMIT;
        }

        MAX_TRAIN_NUM_1 = Mathf.Max(MAX_TRAIN_NUM_1, 1);

        trainSlider.enabled = true;
        trainSlider.GetComponent<Collider>().enabled = true;

        // A fortress with no remaining limit gets a zeroed slider that cannot be touched.
        if (buildingType == "fortress" && TRAIN_LIMIT <= 0)
        {
            trainSlider.value = 0f;
            trainSlider.GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// Picks the lower-right state: running training with a timer, building upgrade, unlocked cost
    /// view, or locked requirements. The last two are chosen only when the building is idle.
    /// </summary>
    void UpdateRightBottom()
    {
        Unit_StatisticsInfo trainningUnit = BarracksManager.Instance.GetCurrentTrainningUnit(buildingID);
        if (BarracksManager.Instance.IsUnitTraining(buildingID) && trainningUnit != null)
        {
            rightBottomUnlockedGameObject.SetActive(false);
            rightBottomUnlockedGameObject.SetActive(false);
            unitTrainningSprite.gameObject.SetActive(false);
            trapTrainningSprite.gameObject.SetActive(false);
            // The walls type shows the trap training sprite; every other type shows the unit
            // sprite.
            if (buildingType == "walls")
            {
                trapTrainningSprite.gameObject.SetActive(true);
            }
            else
            {
                unitTrainningSprite.gameObject.SetActive(true);
            }
            rightBottomBusyGameOject.SetActive(true);

            // The troop name is wrapped in NGUI color markup before it goes into the localized
            // sentence.
            string troopName = string.Format("[{0}]", "ffaa00") + ScriptLocalization.Get(trainningUnit.Troop_Name_LOC_ID) + "[-]";
            Dictionary<string, string> dic = new Dictionary<string, string>(){{"troop_name" , troopName}};
            busyDescriptionLabel.text = ScriptLocalization.GetWithPara("barracks_on_training_troops", dic);

			long jobId = CityManager.inst.GetBuildingFromID(buildingID).mTrainingJobID;
			JobHandle training = JobManager.Instance.GetJob(jobId);
			// With no job found, time and duration both fall back to 0.
			double leftTime = training == null?0:training.LeftTime();
			double maxValue = training == null?0:training.Duration();
            double freeTimeSecs = 0;

			timerHUDUIItem.mJobID = jobId;
			timerHUDUIItem.mFreeTimeSecs = freeTimeSecs;
            timerHUDUIItem.SetDetails(Utils.XLAT("time_bar_training"), string.Empty, TimerType.TIMER_TRAIN, leftTime, maxValue,1, null, null, false);
            timerHUDUIItem.gameObject.SetActive(true);

            // The handler is attached once while training. OnSecondHandler refreshes the
            // speed-up price shown in goldLabel each second.
            Oscillator.Instance.secondEvent -= OnSecondHandler;
            Oscillator.Instance.secondEvent += OnSecondHandler;
            // Called once immediately so the price label is filled without waiting for the next
            // tick.
            OnSecondHandler(0);
        }
        else if (BarracksManager.Instance.IsBuildingUpgrading(buildingID))
        {
            rightBottomUnlockedGameObject.SetActive(false);
            rightBottomUnlockedGameObject.SetActive(false);
            rightBottomBusyGameOject.SetActive(true);
            timerHUDUIItem.gameObject.SetActive(false);

            CityManager.BuildingItem trainningBuilding = CityManager.inst.GetBuildingFromID(buildingID);
            // Config for the building's current type and level supplies the name shown in the
            // upgrade notice.
            BuildingInfo upgradeBuilding = ConfigManager.inst.DB_Building.GetData(trainningBuilding.mType, trainningBuilding.mLevel);

            string buildingName = string.Format("[{0}]", "ffaa00") + ScriptLocalization.Get(upgradeBuilding.Building_LOC_ID) + "[-] ";
            Dictionary<string, string> dic = new Dictionary<string, string>() { { "building_name", buildingName } };
            busyDescriptionLabel.text = ScriptLocalization.GetWithPara("barracks_on_building", dic);
        }
        else
        {
            rightBottomBusyGameOject.SetActive(false);
            if (BarracksManager.Instance.IsUnitUnlocked(TSC.internalId))
            {
                rightBottomLockedGameObject.SetActive(false);
                rightBottomUnlockedGameObject.SetActive(true);

                // The maximum is recomputed before costs because resources may have changed since
                // the last update.
                UpdateMaxTrainNum();
                UpdateRightBottonUnlockedState();
            }
            else
            {
                rightBottomUnlockedGameObject.SetActive(false);
                rightBottomLockedGameObject.SetActive(true);

                UpdateRightBottonLockedState();
            }
        }
    }

    /// <summary>
    /// Each second it ticks the timer and recomputes the speed-up price from the remaining time,
    /// clamping negative prices to 0. The price turns red when the player cannot pay it.
    /// </summary>
    void OnSecondHandler(int timeStamp)
    {
		timerHUDUIItem.OnUpdate (timeStamp);

		long jobId = CityManager.inst.GetBuildingFromID (buildingID).mTrainingJobID;
		JobHandle training = JobManager.Instance.GetJob (jobId);
		int leftTime = training == null ? 0 : training.LeftTime();
		int goldNum = ItemBag.CalculateCost(leftTime);

        if (goldNum < 0)
        {
            goldNum = 0;
        }

		goldLabel.text = Utils.FormatThousands(goldNum.ToString());

        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldNum)
        {
            goldLabel.color = normalColor;
        }
        else
        {
            goldLabel.color = Color.red;
        }
    }

    /// <summary>
    /// Cancels the building's current training job and closes the dialog on success.
    /// </summary>
    void OnCancelYesPressed()
    {
		long jobId = CityManager.inst.GetBuildingFromID (buildingID).mTrainingJobID;
		MessageHub.inst.GetPortByAction("City:cancelTrain").SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "building_id", buildingID,
            "job_id", jobId),
			delegate (bool bSuccess, object data) 
			{
				if (bSuccess)
				{
					UIManager.inst.CloseDlg();
				}
			}, true);
    }

    void OnCancelNoPressed()
    {

    }

    /// <summary>
    /// Fills costs for _troopCount units. Time is count × Training_Time, adjusted by the benefit
    /// calculation; example: 10 units at 30 s each give 300 s before benefits. The lack lists and
    /// instTrainCost are computed with "time" present. After "time" is removed, gold prices only
    /// the resources.
    /// </summary>
    void UpdateRightBottonUnlockedState()
    {
        costResources.UpdateCostResources(TSC.BenefitCostWood(_troopCount),
            TSC.BenefitCostSilver(_troopCount),
            TSC.BenefitCostFood(_troopCount),
            TSC.BenefitCostOre(_troopCount));
        
        float _troopTrainTime = (float)_troopCount * TSC.Training_Time;
        if (_troopTrainTime < 0)
            _troopTrainTime = 0;

        _troopTrainTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData(_troopTrainTime, TSC.TRAIN_TIME_CAL_KEY);
        trainTimeLabel.text = Utils.ConvertSecsToString((int)_troopTrainTime);

        trainNumLabel.text = _troopCount.ToString();
        trainNumInput.value = _troopCount.ToString();
        
        m_lackRes.Clear();
        m_lackitem.Clear();
        itemHT.Clear();
        itemHT.Add("time", (int)_troopTrainTime);
        Hashtable ht = new Hashtable();
        ht.Add(ItemBag.ItemType.food, TSC.BenefitCostFood(_troopCount));
        ht.Add(ItemBag.ItemType.wood, TSC.BenefitCostWood(_troopCount));
        ht.Add(ItemBag.ItemType.silver, TSC.BenefitCostSilver(_troopCount));
        ht.Add(ItemBag.ItemType.ore, TSC.BenefitCostOre(_troopCount));
        itemHT.Add("resources", ht);
        m_lackRes = ItemBag.CalculateLackResources(itemHT);
        m_lackitem = ItemBag.CalculateLackItems(itemHT);

        instTrainCost = ItemBag.CalculateCost(itemHT);
        itemHT.Remove("time");
        gold = ItemBag.CalculateCost(itemHT);

        goldCostLable.text = Utils.FormatThousands(instTrainCost.ToString());

        // The instant cost turns red when the player's currency is below it.
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= instTrainCost)
        {
            goldCostLable.color = normalColor;
        }
        else
        {
            goldCostLable.color = Color.red;
        }

        UpdateBtnState();
    }

    /// <summary>
    /// Only building and research blocks are shown; any other blocked type leaves the locked texts
    /// unchanged.
    /// </summary>
    void UpdateRightBottonLockedState()
    {
        switch (BarracksManager.Instance.GetBlockedType(TSC.internalId))
        {
            case BarracksManager.BlockedType.BUILDING:
                UpdateBuildingLockState();
                break;
            case BarracksManager.BlockedType.RESEARCH:
                UpdateResearchLockState();
                break;
            default:
                return;
        }
    }
    
    /// <summary>
    /// Names the required building and level. The goto button closes the dialog and sends an
    /// LPFocusBuilding link for the type in buildingInfo through LinkerHub.
    /// </summary>
    void UpdateBuildingLockState()
    {
        string troopsName = "\"" + ScriptLocalization.Get(TSC.Troop_Name_LOC_ID) + "\"";
	    BuildingInfo buildinginfo = BarracksManager.Instance.GetRequireBuildingInfo(TSC);		
        string buildingName = "\"" + ScriptLocalization.Get(buildinginfo.Building_LOC_ID) + "\"";
		string buildingLevel = buildinginfo.Building_Lvl.ToString();

        Dictionary<string, string> dic = new Dictionary<string, string>()
        {
            { "troop_name", troopsName },
            { "building_name", buildingName },
            { "NO.", buildingLevel },
        };

        lockedDescriptionLabel.text = ScriptLocalization.GetWithPara("barracks_unlock_troops_description", dic);
        gotoUpgradeLabel.text = ScriptLocalization.Get("barracks_uppercase_gotoupgrade");
        // Cleared before adding, so repeated refreshes do not stack several click handlers.
        gotoBtn.onClick.Clear();
        gotoBtn.onClick.Add(new EventDelegate(() =>
        {
            UIManager.inst.cityCamera.UseBoundary = true;
            UIManager.inst.CloseDlg();
            
            LPFocusBuilding tPara = new LPFocusBuilding();
            tPara.buildingType = buildingInfo.Type;
            string tContent = JsonWriter.Serialize(tPara);
            
            LinkerPara tLink = new LinkerPara();
            tLink.classname = "LPFocusBuilding";
            tLink.content = tContent;
            string json = JsonWriter.Serialize(tLink);
            LinkerHub.Instance.Distribute(json);
        }));
    }

    void UpdateResearchLockState()
    {
        string troopsName = "\"" + ScriptLocalization.Get(TSC.Troop_Name_LOC_ID) + "\"";
        // Requirement_ID_2 must be a numeric tech-level key; int.Parse throws on anything else.
        TechLevel tecLevel = ResearchManager.inst.TechLevels[int.Parse(TSC.Requirement_ID_2)];

        Dictionary<string, string> dic = new Dictionary<string, string>()
        {
            { "troop_name", troopsName },
            { "research name", tecLevel.Name }
        };

        lockedDescriptionLabel.text = ScriptLocalization.GetWithPara("walls_unlock_traps_description", dic);
        gotoUpgradeLabel.text = ScriptLocalization.Get("walls_uppercase_gotoresearch");
        gotoBtn.onClick.Clear();
        gotoBtn.onClick.Add(new EventDelegate(() =>
        {
            UIManager.inst.cityCamera.UseBoundary = true;
            UIManager.inst.CloseDlg();
            
            LPFocusBuilding tPara = new LPFocusBuilding();
            // The research goto always focuses the "university" type.
            tPara.buildingType = "university";
            string tContent = JsonWriter.Serialize(tPara);
            
            LinkerPara tLink = new LinkerPara();
            tLink.classname = "LPFocusBuilding";
            tLink.content = tContent;
            string json = JsonWriter.Serialize(tLink);
            LinkerHub.Instance.Distribute(json);
        }));
    }

    /// <summary>
    /// Converts the slider back to a count. Example: limit 200 and value 0.333 give 67;
    /// UpdateRightBottom runs only if the count changed.
    /// </summary>
    void OnSliderDragFinish()
    {
		if (Mathf.RoundToInt(TRAIN_LIMIT * trainSlider.value) != _troopCount)
		{
			_troopCount = Mathf.RoundToInt(TRAIN_LIMIT * trainSlider.value);
			UpdateRightBottom();
		}		
    }

    /// <summary>
    /// Same conversion as drag finish, clamped to 0..TRAIN_LIMIT. This is the path the held plus
    /// and minus buttons take.
    /// </summary>
    public void OnSliderValueChanged()
    {
        if (Mathf.RoundToInt(TRAIN_LIMIT * trainSlider.value) != _troopCount)
        {
			int num = Mathf.RoundToInt(TRAIN_LIMIT * trainSlider.value);
			_troopCount = Mathf.Clamp(num, 0, TRAIN_LIMIT);
            UpdateRightBottom();
        }
    }

    /// <summary>
    /// Both buttons are off at a count of 0. For the fortress, instant is also off when the count
    /// exceeds TRAIN_LIMIT.
    /// </summary>
    void UpdateBtnState()
    {
        if (_troopCount == 0)
        {
            trainBtn.isEnabled = false;
        }
        else
        {
            trainBtn.isEnabled = true;
        }

        if (_troopCount == 0)
        {
            instantBtn.isEnabled = false;
        }
        else
        {
            instantBtn.isEnabled = true;
        }

        if (buildingType == "fortress")
        {
            if (_troopCount > TRAIN_LIMIT || _troopCount == 0)
            {
                instantBtn.isEnabled = false;
            }
            else
            {
                instantBtn.isEnabled = true;
            }
        }
    }

	/// <summary>
	/// Reacts only to job events for this dialog's building, compared as strings. Type 30 refreshes
	/// the selection, type 32 plays the completion sound and closes the dialog, and other types are
	/// ignored.
	/// </summary>
	void OnJobCompleted(object result)
	{
		Hashtable data = result as Hashtable;
        int eventType = 0;
        if (data != null 
            && data.ContainsKey("event_type") 
            && int.TryParse(data["event_type"].ToString(), out eventType)
            && data.ContainsKey("building_id") 
            && data["building_id"].ToString() == buildingID.ToString())
		{
            if(eventType == 30)
            {
                Refresh();
            }
            else if(eventType == 32)
            {
                AudioManager.Instance.PlaySound("sfx_troop_training_complete");
                UIManager.inst.CloseDlg();
            }
		}
	}

	/// <summary>
	/// Frees the puppet and the class icon, which UpdateImageTexture and UpdateDisplayState build
	/// on every refresh.
	/// </summary>
	public override void OnClose(UIParameter orgParam)
	{
		base.OnClose(orgParam);
		puppet2DRender.Release();
        BuilderFactory.Instance.Release(troopClassIcon);
	}
    #endregion
}
