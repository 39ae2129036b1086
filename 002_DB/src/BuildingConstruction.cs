/*
 * Shows the dialog for building a new structure or upgrading one to a target level, listing what
 * it needs, what it gives, and offering normal or instant build. OnOpen stores the building id,
 * target level and plot; OnShow subscribes to city-map and job events, shows a preview on the plot
 * and calls Init, and OnHide removes both. Init reads the config rows for the target and current
 * level, works out gold costs and the boosted build time, then rebuilds every requirement and
 * reward row. Rows are cloned from inactive template objects and stacked top to bottom by a shared
 * layout cursor. The build buttons then hand the cached time and gold to
 * CityManager.UpgradeBuilding or CityManager.CreateBuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;
using DB;

public class BuildingConstruction : Dialog
{
    public UITexture mBuildingIcon;
    public UILabel mTargetLevel;
    public UILabel mCurLevel;
    public UILabel mConstructionTimeBoost;
    public UILabel mInstantBuildValue;
    public UILabel mDialogTitle;
    public UILabel msmallTitle;

    //requirement game objects
    public GameObject mQueueFullReqBtn;
    public GameObject mBuildingReqBtn;
    public GameObject mWoodReqBtn;
    public GameObject mFoodReqBtn;
    public GameObject mSilverReqBtn;
    public GameObject mOreReqBtn;
    public GameObject mItemReqBtn;
    public GameObject mBuildLimitReqBtn;

    //reward game objects
    public GameObject mRewardHeader;
    public GameObject mRewardHeroXP;
    public GameObject mRewardPower;
    public GameObject mRewardDefault;

    //buttons
    public UIButton mBuildBtn;
    public UIButton mInstBuidBtn;
    public UILabel mBuildLabel;
    public UILabel mInstBuildLabel;

    //queue
    public GameObject mQueueSpeedupPopup;

    public UIScrollView sv;

    public ConstructionInfoComponent consructionInfo;

    /// <summary>
    /// Passed to OnOpen: buildingid and tarLevel select the config row Init reads, and targetPlot
    /// is the empty plot used for previews and new buildings.
    /// </summary>
    public new class Parameter : Dialog.DialogParameter
    {
        public string buildingid;
        public int tarLevel;
        public GameObject targetPlot;
    }

    /// <summary>
    /// Filled by Init only through Clear; it is passed to BuildingResPopUp as lackItem.
    /// </summary>
    Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    /// <summary>
    /// Shortfalls keyed by icon path, with the amount still missing as the value. Food, wood,
    /// silver, ore and item rows all go here. Keys are icon paths, so each path can be added once
    /// per Init, and a second Add with the same path throws.
    /// </summary>
    Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);
    /// <summary>
    /// Every row cloned by AddRequirement and AddRewards, so ResetData can destroy them before the
    /// next rebuild.
    /// </summary>
    private List<GameObject> _requirements = new List<GameObject>();

    /// <summary>
    /// OnGotoBtnPressed calls this only if something has subscribed.
    /// </summary>
    event Action gotobtnDelegate;

    string _buildingClass = string.Empty;

    GameObject _targetPlot;
    Action _onFinished;

    int _instBuildAmount = 0;

    bool bQueueIsFull = false;



    /// <summary>
    /// Layout cursor: the Y of the bottom edge of the last placed row. AdjustHeight moves it down.
    /// ResetData and Init set it back to a template's top edge.
    /// </summary>
    float _requirementsY;
    float _rewardsY;
    CityManager.BuildingItem _buildingItem;

    /// <summary>
    /// Build time in seconds after the construction-time benefit, from Init. It is used for the
    /// queue check and for a normal build.
    /// </summary>
    double speedTime = 0;
    /// <summary>
    /// Gold cost of the resources and items alone, with no time part. BuildingResPopUp gets it when
    /// something is missing.
    /// </summary>
    int gold = 0;
    /// <summary>
    /// Gold for an instant build, including build time. Init sets it and OnInstBuildPressed charges
    /// it.
    /// </summary>
    int instBuildAmount = 0;
    /// <summary>
    /// Holds "time", "resources" and "items" while Init prices the instant build. After "time" is
    /// removed it stays as the requirement table for BuildingResPopUp.
    /// </summary>
    Hashtable requireHT = new Hashtable();

    /// <summary>
    /// True once any resource or item row falls short. OnBuildPressed then opens the resource popup
    /// instead of building at once.
    /// </summary>
    bool bshowPopup = false;

    string _buildingid;
    int _level;

    [Tooltip("The build zoom distance")]
    public float zoomFocusDis = 0.8f;
    public float strongholdZoomFocusDis = 0.8f;

    #region Requirements & Rewards
    /// <summary>
    /// Picks which template AddRequirement clones. NONE has no template.
    /// </summary>
    public enum Requirement
    {
        NONE,
        FOOD,
        WOOD,
        SILVER,
        ORE,
        BUILDING,
        ITEM,
        QUEUE,
        LIMIT
    }

    /// <summary>
    /// Picks which template AddRewards clones. NONE has no template.
    /// </summary>
    public enum Rewards
    {
        NONE,
        HERO_XP,
        POWER,
        DEFAULT
    }
    #endregion

    /// <summary>
    /// Of the parameters, only buildingItem, targetPlot, buildingClass, onFinished,
    /// instBuildAmount, buildingLevel, boostSeconds and buildingName are used. The current level
    /// shown is one less than the target: target 5 shows 4. It ends with ResetData, so it must run
    /// before any row is added or those rows would be destroyed.
    /// </summary>
    public void SetDetails(CityManager.BuildingItem buildingItem, string iconStr, int buildingLevel, double normalSeconds, double boostSeconds, int instBuildAmount,
        string buildingName, GameObject targetPlot, int iLevel, string buildingClass, Action onFinished)
    {        
        // A null item makes NormalBuild, OnInstBuildPressed and InstantSpendGold create a new
        // building on the plot instead of upgrading.
        _buildingItem = buildingItem;
        _targetPlot = targetPlot;
        _buildingClass = buildingClass;
        _onFinished = onFinished;
        _instBuildAmount = instBuildAmount;
        bQueueIsFull = false;

        mTargetLevel.text = buildingLevel.ToString();
        mCurLevel.text = (buildingLevel - 1).ToString();
        mConstructionTimeBoost.text = Utils.ConvertSecsToString(boostSeconds);
        mInstantBuildValue.text = Utils.FormatThousands(instBuildAmount.ToString());
        mDialogTitle.text = ScriptLocalization.Get(buildingName, false);
        msmallTitle.text = mDialogTitle.text;
        ResetData();
    }

    public void SetQueueFull()
    {
        bQueueIsFull = true;
    }
    
    public void ResetData()
    {
        // Destroys in reverse order, then clears, so no destroyed object is left in the list.
        for (int i = _requirements.Count - 1; i >= 0; i--)
        {
            GameObject.Destroy(_requirements[i]);
        }
        _requirements.Clear();
                            
        // Puts the cursor at the top edge of the queue template (centre Y plus half height), where
        // the first row starts.
        _requirementsY = mQueueFullReqBtn.transform.localPosition.y + mQueueFullReqBtn.GetComponent<UIWidget>().height / 2;
        _rewardsY = mRewardHeroXP.transform.localPosition.y;
    }

    public void OnCloseBtnPressed()
    {
        // Clears rows before closing so the next open starts empty.
        ResetData();
        UIManager.inst.CloseDlg(null);
    }

    public void OnBackBtnPressed()
    {
        ResetData();
        UIManager.inst.BackToPreDlg(null, null);
    }

    public void OnGetMoreFoodBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.FOOD);
    }

    public void OnGetMoreWoodBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.WOOD);
    }

    public void OnGetMoreSilverBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
    }

    public void OnGetMoreOreBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.ORE);
    }

    /// <summary>
    /// The clicked object is the row's get-more button, and its parent holds the
    /// ConstructionRequirementBtn that knows which shop item to buy.
    /// </summary>
    public void GetMoreOfItemPressed()
    {
        ConstructionRequirementBtn rBtn = UICamera.selectedObject.transform.parent.GetComponent<ConstructionRequirementBtn>();
        ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
        p.shop_id = rBtn.GetShopInfo().internalId;
        p.type = ItemUseOrBuyPopup.Parameter.Type.BuyItem;
        p.onUseOrBuyCallBack = OnBuyCallBack;
        UIManager.inst.OpenPopup ("ItemUseOrBuyPopup", p);
    }
    /// <summary>
    /// After a successful purchase Init rebuilds the rows so the new item count shows and the
    /// buttons re-enable if possible.
    /// </summary>
    void OnBuyCallBack(bool success , object data)
    {
        if (success)
        {
            Init();
        }
    }

    public void OnGotoBtnPressed()
    {
        if(gotobtnDelegate != null)
        {
            gotobtnDelegate();
        }
    }

    /// <summary>
    /// Handler for the queue row's button. With a building in progress it speeds up that job. With
    /// none, it offers to buy more queue time for speedTime.
    /// </summary>
    public void OnSpeedUpBtnPressed()
    {
        if (CityManager.inst.GetBuildingsInFlux() >= 1)
        {
            // Some structure is currently being upgraded.
            CityManager.BuildingItem b = CityManager.inst.FindFreeBuildQueueFluxBuilding();
			GoldConsumePopup.Parameter p_gold = new GoldConsumePopup.Parameter();
			Hashtable ht = new Hashtable();
			JobHandle wnd = JobManager.Instance.GetUnfinishedJob(b.mBuildingJobID);
			int leftTime = wnd.LeftTime();
			int freetime = CityManager.inst.GetFreeSpeedUpTime();
			// Charged time is what is left after the free speed-up allowance: 400 s left with 300
			// s free charges 100 s. At zero or less the job finishes for free.
			int time = leftTime - freetime;
			if (time <= 0)
			{
				BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingItem(b);
                CityTimerbar ctb = bc.transform.GetComponentInChildren<CityTimerbar>();
                if(null != ctb)
                {
                    // The free press runs 0.01 s later rather than in this click.
                    Utils.ExecuteInSecs(0.01f, () =>
                    {
                        ctb.OnFreeBtnPressed();
                    });
                }
                return;
			}
			ht.Add("time", time);
			// The gold price comes only from the remaining charged time.
			int gold = ItemBag.CalculateCost(ht);
			p_gold.confirmButtonClickEvent = ConFirmCallBack; 
			p_gold.lefttime = leftTime;
			p_gold.goldNum = gold;
			p_gold.freetime = freetime;
			Dictionary<string,string> desParams = new Dictionary<string, string>();
			desParams.Add("num",gold.ToString());
			p_gold.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc",desParams);
			UIManager.inst.OpenPopup("GoldConsumePopup",p_gold);
        }
        else
        {
            ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_build_queue_middle");
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
            BuildQueueManager.Instance.GetMoreQueueTime(new BuildQueuePopup.Parameter()
            {
                showLimit = true,
                needTimeString = Utils.FormatTime((int)speedTime, false),
                remainTimeString = Utils.FormatTime(BuildQueueManager.Instance.GetRemainQueueTime(), false),
                buyCount = Mathf.CeilToInt(((int)speedTime - BuildQueueManager.Instance.GetRemainQueueTime()) / item.Value)
            });
        }
    }

	/// <summary>
	/// Called when the gold popup is confirmed. Time may have passed since the popup opened, so the
	/// job is looked up again and the cost recomputed before sending.
	/// </summary>
	void ConFirmCallBack()
	{
		CityManager.BuildingItem b = CityManager.inst.FindFreeBuildQueueFluxBuilding();
		if(b != null)
		{
			BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingItem(b);
			JobHandle wnd = JobManager.Instance.GetUnfinishedJob(b.mBuildingJobID);
			if(wnd != null)
			{
				Hashtable ht = new Hashtable();
				int leftTime = wnd.LeftTime() ;
				int freetime = CityManager.inst.GetFreeSpeedUpTime();
				leftTime -= freetime;
				ht.Add("time",leftTime);
				int gold = ItemBag.CalculateCost(ht);

				Hashtable data = new Hashtable();
				long serverJobID = wnd.ServerJobID;
				// Falls back to the building's own job id when the job has no server id yet.
				if (serverJobID <= 0)
				{
					serverJobID = b.mBuildingJobID;
				}
				data.Add("job_id", serverJobID);
                data.Add("gold", gold);
				// The response is ignored here. The dialog is refreshed through the job and
				// city-map events it subscribes to.
				RequestManager.inst.SendRequest("City:speedUpByGold", data, (bool ret, object reqdata) =>
					{
					}, true);
			}
			else
			{
                // No unfinished job is left, so this takes the timer bar's free path instead of
                // paying.
                CityTimerbar ctb = bc.transform.GetComponentInChildren<CityTimerbar>();
                if (null != ctb)
                {
                    ctb.OnFreeBtnPressed();
                }
			}
		}
		else
		{
			D.warn("No construction happening.");
		}
	}

    /// <summary>
    /// Button caption for the queue row. It reads "speed up" when the running job still costs gold
    /// after the free time, "free" when it does not, and "get more" when nothing is building.
    /// </summary>
    string GetQueueRequireLabelString()
    {
        if (CityManager.inst.GetBuildingsInFlux() >= 1)
        {
            // Some structure is currently being upgraded.
            CityManager.BuildingItem b = CityManager.inst.FindFreeBuildQueueFluxBuilding();
            JobHandle wnd = JobManager.Instance.GetJob(b.mBuildingJobID);
            int leftTime = wnd.LeftTime();
            int freetime = CityManager.inst.GetFreeSpeedUpTime();

            if (leftTime - freetime > 0)
            {
                return ScriptLocalization.Get("id_uppercase_speedup",false);
            }
            else
            {
                return Utils.XLAT("id_uppercase_free");
            }
        }
        return Utils.XLAT("id_uppercase_get_more");
    }

    /// <summary>
    /// Hides the speed-up popup, then passes the action to the timer bar of the building that will
    /// finish soonest.
    /// </summary>
    public void OnQueueSpeedUpConfirmed()
    {
        OnQueueSpeedUpClosed();

        CityManager.BuildingItem b = CityManager.inst.FindShortestFluxBuilding();
        if (b != null)
        {
            BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingItem(b);
            CityTimerbar ctb = bc.transform.GetComponentInChildren<CityTimerbar>();
            if (null != ctb)
            {
                ctb.OnSpeedUpBtnPressed ();
            }
        }
        else
        {
            D.warn("No construction happening.");
        }

    }

    public void OnQueueSpeedUpClosed()
    {
        mQueueSpeedupPopup.SetActive(false);
    }

    /// <summary>
    /// Clones the template for the requirement under the template's own parent, places it at the
    /// cursor and records it for ResetData. Only the non-NONE values have a template; with NONE go
    /// stays null. The get-more button's previous click handlers are cleared first, so each clone
    /// carries only ed.
    /// </summary>
    public GameObject AddRequirement(Requirement requirement, string icon, string name, double amount, double need, EventDelegate ed = null)
    {
        GameObject go = null;
        switch (requirement)
        {
            case Requirement.FOOD:
                go = NGUITools.AddChild(mFoodReqBtn.transform.parent.gameObject, mFoodReqBtn);
                break;
            case Requirement.WOOD:
                go = NGUITools.AddChild(mWoodReqBtn.transform.parent.gameObject, mWoodReqBtn);
                break;
            case Requirement.SILVER:
                go = NGUITools.AddChild(mSilverReqBtn.transform.parent.gameObject, mSilverReqBtn);
                break;
            case Requirement.ORE:
                go = NGUITools.AddChild(mOreReqBtn.transform.parent.gameObject, mOreReqBtn);
                break;
            case Requirement.QUEUE:
                go = NGUITools.AddChild(mQueueFullReqBtn.transform.parent.gameObject, mQueueFullReqBtn);
                break;
            case Requirement.LIMIT:
                go = NGUITools.AddChild(mBuildLimitReqBtn.transform.parent.gameObject, mBuildLimitReqBtn);
                break;
            case Requirement.BUILDING:
                go = NGUITools.AddChild(mBuildingReqBtn.transform.parent.gameObject, mBuildingReqBtn);
                break;
            case Requirement.ITEM:
                go = NGUITools.AddChild(mItemReqBtn.transform.parent.gameObject, mItemReqBtn);
                break;
        }

        go.SetActive(true);
        AdjustHeight(ref go);

        ConstructionRequirementBtn cmpt = go.GetComponent<ConstructionRequirementBtn>();
        UIButton but = cmpt.mGetMoreBtn.GetComponent<UIButton>();
        but.onClick.Clear();
        if (ed != null) {
            but.onClick.Add (ed);
        }

        // NGUI colour markup: the current amount is shown red when it is below what is needed, and
        // "[-]" ends the colour.
        string color1 = "[e71200]";
        string color2 = "[-]";
        switch (requirement)
        {
            case Requirement.FOOD:
                string foodValue;
                if (amount < need)
                {
                    foodValue = color1 + Utils.ConvertNumberToNormalString((long)amount) + color2 + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                else
                {
                    foodValue = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                cmpt.SetDetails(icon, foodValue, null, (amount >= need), true);
                break;
            case Requirement.WOOD:
                string woodValue;
                if (amount < need)
                {
                    woodValue = color1 + Utils.ConvertNumberToNormalString((long)amount) + color2 + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                else
                {
                    woodValue = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                cmpt.SetDetails(icon, woodValue, null, (amount >= need), true);
                break;
            case Requirement.SILVER:
                string silverValue;
                if (amount < need)
                {
                    silverValue = color1 + Utils.ConvertNumberToNormalString((long)amount) + color2 + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                else
                {
                    silverValue = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                cmpt.SetDetails(icon, silverValue, null, (amount >= need), true);
                break;
            case Requirement.ORE:
                string oreValue;
                if (amount < need)
                {
                    oreValue = color1 + Utils.ConvertNumberToNormalString((long)amount) + color2 + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                else
                {
                    oreValue = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
                }
                cmpt.SetDetails(icon, oreValue, null, (amount >= need), true);
                break;
            case Requirement.QUEUE:
                // A queue row counts as met while buildings in progress are fewer than the allowed
                // queue size, and then shows the "QUEUE" caption.
                cmpt.SetDetails(icon, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need), amount < need ? "QUEUE" : ScriptLocalization.Get("id_uppercase_queue_full", false), amount < need, true);
                cmpt.SetLabel(GetQueueRequireLabelString());
                break;
            case Requirement.LIMIT:
                // Same check as the queue row, but with fixed captions and the last SetDetails
                // flag false.
                cmpt.SetDetails(icon, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need), amount < need ? "LIMIT" : "LIMIT FULL", amount < need, false);
                break;
            case Requirement.BUILDING:
                // For building rows amount is the highest level owned and need the required level,
                // so the text shows only "LV.need".
                cmpt.SetDetails(icon, "LV." + need.ToString(), name, amount >= need, true);
                cmpt.SetLabel(ScriptLocalization.Get("construction_requirements_go_to", false));
                break;
            case Requirement.ITEM:
                // For item rows name carries the shop internal id as a number, and int.Parse
                // throws if it is not numeric. The shop entry gives the item's display name.
                int shopId = int.Parse(name);
                ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);

                cmpt.SetDetails(icon, amount.ToString() + "/" + need.ToString(), Utils.XLAT(itemInfo.Loc_Name_Id), amount >= need, true);
                cmpt.SetShopInfo(shopInfo);
                cmpt.SetRequirement(amount, need);
                if (amount < need)
                {
                    cmpt.SetLabel(ScriptLocalization.Get("construction_requirements_get_more", false));
                }
                break;
        }

        _requirements.Add(go);

        return go;
    }  

    /// <summary>
    /// Places a widget below the cursor. Cursor 100 and height 40 put the centre at 80 and leave
    /// the cursor at 60. Height is an int, so height / 2 rounds down for odd heights.
    /// </summary>
    void AdjustHeight(ref GameObject prefab)
    {
        _requirementsY -= prefab.GetComponent<UIWidget>().height / 2;
        Utils.SetLPY(prefab, _requirementsY);
        _requirementsY -= prefab.GetComponent<UIWidget>().height / 2;
    }   

    /// <summary>
    /// Hero XP and power rows show only "+now". Benefit rows show the old value in grey, then the
    /// signed change in green. Every row goes into _requirements, so ResetData destroys rewards
    /// too.
    /// </summary>
    public GameObject AddRewards(Rewards reward, string icon, string name, double now, double before)
    {
        GameObject go = null;
        switch (reward)
        {
            case Rewards.HERO_XP:
                go = NGUITools.AddChild(mRewardHeroXP.transform.parent.gameObject, mRewardHeroXP);
                go.SetActive(true);
                AdjustHeight(ref go);

                ConstructionRewardBtn cmptHero = go.GetComponent<ConstructionRewardBtn>();
                cmptHero.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)now), null);
                
                break;
            case Rewards.POWER:
                go = NGUITools.AddChild(mRewardPower.transform.parent.gameObject, mRewardPower);
                go.SetActive(true);
                AdjustHeight(ref go);

                ConstructionRewardBtn cmptProsper = go.GetComponent<ConstructionRewardBtn>();
                cmptProsper.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)now), null);
                break;
            case Rewards.DEFAULT:
                // name carries the property definition id. If no definition is found, no row is
                // made and null is recorded.
                PropertyDefinition p = ConfigManager.inst.DB_Properties[int.Parse (name)];
                if (p != null) {
					go = NGUITools.AddChild (mRewardDefault.transform.parent.gameObject, mRewardDefault);
					// Starts from the template's position. AdjustHeight then replaces Y from the
					// cursor.
					go.transform.localPosition = mRewardDefault.transform.localPosition;
					go.SetActive (true);
					AdjustHeight (ref go);
	
					ConstructionRewardBtn cmptDefault = go.GetComponent<ConstructionRewardBtn> ();
					// A drop shows "-" with the absolute difference, so the number itself is never
					// negative.
					string sign = now >= before ? "+" : "-";

					if (p.Format == PropertyDefinition.FormatType.Integer)
						cmptDefault.SetDetails (null, "[B4B4B4]" + Utils.ConvertNumberToNormalString ((long)before) + "[-][54AE07]" + sign + Utils.ConvertNumberToNormalString ((long)Math.Abs (now - before)) + "[-]", p.Name);
					else if (p.Format == PropertyDefinition.FormatType.Percent)
						cmptDefault.SetDetails (null, "[B4B4B4]" + Utils.ConvertNumberToNormalString3 (before * 100d) + "%[-][54AE07]" + sign + Utils.ConvertNumberToNormalString3 (Math.Abs (now - before) * 100d) + "%[-]", p.Name);

				}
                break;
        }

        _requirements.Add(go);

        return go;
    }

    /// <summary>
    /// Checks in order: not enough queue time for speedTime opens the queue purchase popup; any
    /// shortage opens BuildingResPopUp, whose callback is NormalBuild; otherwise it builds with no
    /// extra gold.
    /// </summary>
    public void OnBuildPressed()
    {
		if (BuildQueueManager.Instance.IsBuildQueueFull (speedTime)) {
			ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_build_queue_middle");
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
			BuildQueueManager.Instance.GetMoreQueueTime(new BuildQueuePopup.Parameter()
				{
					showLimit = true,
					needTimeString = Utils.FormatTime((int)speedTime, false),
					remainTimeString = Utils.FormatTime(BuildQueueManager.Instance.GetRemainQueueTime(), false),
					buyCount = Mathf.CeilToInt(((int)speedTime - BuildQueueManager.Instance.GetRemainQueueTime()) / item.Value)
				});
			return;
		}

		if (bshowPopup) {
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
                {
                    lackItem = m_lackitem,
                    lackRes = m_lackRes,
                    action = mBuildLabel.text,
                    requireRes = requireHT,
                    gold = gold,
                    buyResourCallBack = NormalBuild,
                    title = ScriptLocalization.Get("construction_build_notenoughresource", false),
                    content = ScriptLocalization.Get("construction_build_notenoughresource_description", false)
                });
		} else {
			NormalBuild(0);
		}
    }

    /// <summary>
    /// gold is the extra gold to spend on missing resources; 0 means none. It is checked against
    /// the player's currency before anything is sent.
    /// </summary>
    void NormalBuild(int gold = 0)
    {
		if (gold > PlayerData.inst.hostPlayer.Currency) {
			Utils.ShowNotEnoughGoldTip ();
			return;
		}

        if (_buildingItem != null)
        {
            // The dialog is closed before the upgrade or create call, so its rows are cleared
            // first.
            OnCloseBtnPressed();
            CityManager.inst.UpgradeBuilding(_buildingItem.mID, false, speedTime, gold);
            Utils.FindClass<CitadelSystem>().OnCityMapClicked();
            
        }
        else
        {
            OnCloseBtnPressed();
            CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, false, speedTime, gold);
            Utils.FindClass<CitadelSystem>().OnCityMapClicked();
        }

        AudioManager.Instance.PlaySound("sfx_building_begin");
    }

    /// <summary>
    /// Asks for confirmation of instBuildAmount gold. On confirm it sends an instant upgrade or
    /// create with zero time and gold arguments. No currency check is made here.
    /// </summary>
    public void OnInstBuildPressed()
    {
		GoldConsumePopup.Parameter p_gold = new GoldConsumePopup.Parameter();
		Dictionary<string,string> desParams = new Dictionary<string, string>();
		desParams.Add("num",instBuildAmount.ToString());
		p_gold.confirmButtonClickEvent = () =>
		{
			if (_buildingItem != null)
			{
				OnCloseBtnPressed();
				CityManager.inst.UpgradeBuilding(_buildingItem.mID, true, 0, 0);
				Utils.FindClass<CitadelSystem>().OnCityMapClicked();
			}
			else
			{
				OnCloseBtnPressed();
				CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, true, 0, 0);
				Utils.FindClass<CitadelSystem>().OnCityMapClicked();
			}
		};
		p_gold.description = ScriptLocalization.GetWithPara("confirm_gold_spend_upgrade_instant_desc",desParams);
		
		p_gold.goldNum = instBuildAmount;
		UIManager.inst.OpenPopup("GoldConsumePopup",p_gold);

    }

    /// <summary>
    /// Instant build with a currency check against _instBuildAmount, which SetDetails copies from
    /// the same instant cost. If gold is short it raises the gold resource event instead.
    /// </summary>
    public void InstantSpendGold()
    {
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= _instBuildAmount)
        {
            if (_buildingItem != null)
            {
                OnCloseBtnPressed();
                CityManager.inst.UpgradeBuilding(_buildingItem.mID, true, 0, 0);
                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
            }
            else
            {
                OnCloseBtnPressed();
                CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, true, 0, 0);
                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
            }
        }
        else
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.GOLD);
        }
    }

    #region display processing

    /// <summary>
    /// Rebuilds everything from config and live city data. It runs on show, after item purchases,
    /// on city-map changes and on job events. If a config row or the selected building is missing
    /// it returns early, and rows from the last build stay on screen.
    /// </summary>
    private void Init()
    {
        BuildingInfo targetInfo = ConfigManager.inst.DB_Building.GetData(_buildingid, _level);
        if (targetInfo == null)
        {
            return;
        }
        sv.ResetPosition();
		BuildingInfo curInfo = null;
		// The icon name adds "_l" and the icon level for the level after _level. Here icon is
		// passed to SetDetails, which does not use it.
		string icon = targetInfo.Building_ImagePath + "_l" + CityManager.inst.GetIconLevelFromBuildingLevel(_level + 1 , null ).ToString();

        // A level above 1 is an upgrade of an existing building. The camera focuses the selected
        // building and the 2D icon is hidden.
        if (_level > 1)
        {
            mBuildLabel.text = Utils.XLAT("id_uppercase_upgrade");
            mInstBuildLabel.text = Utils.XLAT("id_uppercase_instant_upgrade");
            curInfo = ConfigManager.inst.DB_Building.GetData(_buildingid, _level - 1);
            if (curInfo == null)
            {
                return;
            }

            // The camera focus needs the selected building and its controller; without them the
            // upgrade view stops here.
            if (BuildingController.mSelectedBuildingItem == null || null == BuildingController.mSelectedBuildingController)
            {
                return;
            }

            if ("stronghold" == BuildingController.mSelectedBuildingItem.mType )
            {
                CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject , mBuildingIcon , strongholdZoomFocusDis );
            }
            else
            {
                CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, mBuildingIcon, zoomFocusDis);
            }
            
            mBuildingIcon.gameObject.SetActive(false);
        }
        else
        {
            mBuildLabel.text = Utils.XLAT("id_uppercase_build");
            mInstBuildLabel.text = Utils.XLAT("id_uppercase_instant_build");
            mBuildingIcon.gameObject.SetActive(false);
        }

        // Shortage tables are cleared before the rows refill them.
        m_lackRes.Clear();
        m_lackitem.Clear();
        requireHT.Clear();

        //check build queue
        int buildingnum = CityManager.inst.GetBuildingsInFlux();

        // find out instant build cost
        Hashtable h = new Hashtable ();
        Hashtable resources = new Hashtable ();
        resources[ItemBag.ItemType.food] = targetInfo.Food;
        resources[ItemBag.ItemType.wood] = targetInfo.Wood;
        resources[ItemBag.ItemType.silver] = targetInfo.Silver;
        resources[ItemBag.ItemType.ore] = targetInfo.Ore;
        Hashtable items = new Hashtable ();
        items[targetInfo.Requirement_ID_1] = targetInfo.Requirement_Value_1;
        items[targetInfo.Requirement_ID_2] = targetInfo.Requirement_Value_2;
        items[targetInfo.Requirement_ID_3] = targetInfo.Requirement_Value_3;
        items[targetInfo.Requirement_ID_4] = targetInfo.Requirement_Value_4;
        // Priced once with time for the instant-build cost, then again without "time" for the gold
        // that covers only resources and items.
        requireHT["time"] = targetInfo.Build_Time;
        requireHT["resources"] = resources;
        requireHT["items"] = items;
        instBuildAmount = ItemBag.CalculateCost (requireHT);

        requireHT.Remove("time");
        gold = ItemBag.CalculateCost (requireHT);

        double building_time = targetInfo.Build_Time;
        // Build time after the construction-time benefit. The queue checks and normal builds use
        // it.
        speedTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)building_time, "calc_construction_time");
        // Passes the selected building item even for a new building, and resets the rows and
        // layout cursor before anything is added below.
        SetDetails(BuildingController.mSelectedBuildingItem,
            icon,
            _level,
            building_time,
            speedTime,
            instBuildAmount,
            targetInfo.Building_LOC_ID,
            _targetPlot,
            targetInfo.Building_Lvl,
            _buildingid,
            null);        
        
        int maxqueuenum = BuildQueueManager.Instance.AllowedBuildQueue(0);
        bool bCanBuild = true;
        bool bCanInsBuild = true;

        bshowPopup = false;
        
        GameObject go = null;
        bool bqueueFull = false;

        // show build queue
        if (buildingnum >= maxqueuenum)
        {
            go = AddRequirement(Requirement.QUEUE,
                                 "Texture/BuildingConstruction/item_speed_ups",
                                 null,
                                 buildingnum,
                                 maxqueuenum,
                                new EventDelegate(new EventDelegate.Callback(OnSpeedUpBtnPressed)));         

            SetQueueFull();
        }

        if (buildingnum >= BuildQueueManager.Instance.PossibleMaxQueue)
        {
            // queue is full
            bCanBuild = false;
        }
 
        // A failed building requirement in slots 1 to 3 disables both buttons. Slot 4 still shows
        // its row, but its result is ignored.
        if(!BuildItemRequirement(targetInfo.Requirement_ID_1, targetInfo.Requirement_Value_1, ref bqueueFull))
        {
            bCanInsBuild = false;
            bCanBuild = false;
        }
        if(!BuildItemRequirement(targetInfo.Requirement_ID_2, targetInfo.Requirement_Value_2, ref bqueueFull))
        {
            bCanInsBuild = false;
            bCanBuild = false;
        }
        
        if(!BuildItemRequirement(targetInfo.Requirement_ID_3, targetInfo.Requirement_Value_3, ref bqueueFull))
        {
            bCanInsBuild = false;
            bCanBuild = false;
        }
        BuildItemRequirement(targetInfo.Requirement_ID_4, targetInfo.Requirement_Value_4, ref bqueueFull);

        // adjust current resources

        DB.CityData cData  = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

        // Each resource gets a row only when the level costs some of it. A shortfall is recorded
        // by icon path with the missing amount, truncated to int.
        if (targetInfo.Food > 0)
        {
            string foodPic = "Texture/BuildingConstruction/food_icon";
            double food = cData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD);
            go = AddRequirement(Requirement.FOOD,
                                  foodPic,
                                  null,
                                  food,
                                  targetInfo.Food,
                                new EventDelegate(new EventDelegate.Callback(OnGetMoreFoodBtnPressed)));
            if (food < targetInfo.Food)
            {
                bshowPopup = true;
                m_lackRes.Add(foodPic, Convert.ToInt32(targetInfo.Food - food));
            }

        }

        
        if(targetInfo.Wood > 0)
        {
            string woodPic = "Texture/BuildingConstruction/wood_icon";
            double wood = cData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD);
            go = AddRequirement(Requirement.WOOD,
                                  woodPic,
                                  null,
                                  wood,
                                  targetInfo.Wood,
                                  new EventDelegate(new EventDelegate.Callback(OnGetMoreWoodBtnPressed)));
            if(wood < targetInfo.Wood)
            {
                bshowPopup = true;
                m_lackRes.Add(woodPic, Convert.ToInt32(targetInfo.Wood - wood));
            }
            
        }
        

        if(targetInfo.Silver > 0)
        {
			string silverPic = "Texture/BuildingConstruction/silver_icon";
			
            double silver = cData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
            go = AddRequirement(Requirement.SILVER,
                                 silverPic,
                                  null, 
                                  silver,
                                  targetInfo.Silver,
                                  new EventDelegate(new EventDelegate.Callback(OnGetMoreSilverBtnPressed)));
            if (silver < targetInfo.Silver)
            {
                bshowPopup = true;
                m_lackRes.Add(silverPic, Convert.ToInt32(targetInfo.Silver - silver));
            }
        }

        
        if (targetInfo.Ore > 0)
        {
			string orePic = "Texture/BuildingConstruction/ore_icon"; 
			
            double ore = cData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE);
            go = AddRequirement(Requirement.ORE,
                                  orePic,
                                  null,
                                  ore,
                                  targetInfo.Ore,
                                  new EventDelegate(new EventDelegate.Callback(OnGetMoreOreBtnPressed)));
            if (ore < targetInfo.Ore)
            {
                bshowPopup = true;
                m_lackRes.Add(orePic, Convert.ToInt32(targetInfo.Ore - ore));
            }
            
        }        

        // Item and resource shortages leave the buttons enabled. They only set bshowPopup so the
        // build routes through the resource popup.
        mBuildBtn.isEnabled = bCanBuild;
        mInstBuidBtn.isEnabled = bCanInsBuild;
        
        // rewards
        AdjustHeight(ref mRewardHeader);
        // For a new building the before values are 0, so the full target values show as gains.
        go = AddRewards(Rewards.HERO_XP, null, null, targetInfo.Hero_XP, _level > 1 ? curInfo.Hero_XP : 0);
        go = AddRewards(Rewards.POWER, null, null, targetInfo.Power, _level > 1 ? curInfo.Power : 0);
        // Benefit rows start again from the top edge of the default reward template, not from
        // below the power row.
        _requirementsY = mRewardDefault.transform.localPosition.y + mRewardDefault.GetComponent<UIWidget>().height / 2;
        // A benefit is shown only when its id is non-empty and its display flag is set.
        if (targetInfo.Benefit_ID_1.Length > 0 && targetInfo.Benefit_Display_1)
        {
            go = AddRewards(Rewards.DEFAULT, null, targetInfo.Benefit_ID_1, targetInfo.Benefit_Value_1, _level > 1 ? curInfo.Benefit_Value_1 : 0);
            consructionInfo.FeedContent(targetInfo, go);
        }
        if (targetInfo.Benefit_ID_2.Length > 0 && targetInfo.Benefit_Display_2)
        {
            go = AddRewards(Rewards.DEFAULT, null, targetInfo.Benefit_ID_2, targetInfo.Benefit_Value_2, _level > 1 ? curInfo.Benefit_Value_2 : 0);
            consructionInfo.FeedContent(targetInfo, go);
        }
        if (targetInfo.Benefit_ID_3.Length > 0 && targetInfo.Benefit_Display_3)
        {
            go = AddRewards(Rewards.DEFAULT, null, targetInfo.Benefit_ID_3, targetInfo.Benefit_Value_3, _level > 1 ? curInfo.Benefit_Value_3 : 0);
            consructionInfo.FeedContent(targetInfo, go);
        }
        // Called once more with the last row made, which is the power row when no benefit was
        // shown.
        consructionInfo.FeedContent(targetInfo, go);
    }

    /// <summary>
    /// Adds one requirement row and returns false only when a required building is below its level.
    /// A reqValue of 0 or less means the slot is unused and passes. idStr is tried first as a shop
    /// item id; otherwise it is read as a building internal id whose type and reqValue build the
    /// "type_level" key.
    /// </summary>
    private bool BuildItemRequirement(string idStr, int reqValue, ref bool bResourceEmpty)
    {
        bool bcanBuilding = true;

        if (reqValue > 0)
        {
            int nInternalId = -1;
            bool bParsed = int.TryParse(idStr, out nInternalId);
            if (ConfigManager.inst.DB_Shop.GetShopDataByInternalId(nInternalId) != null)
            {
                ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(nInternalId);
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);

                int have = ItemBag.Instance.GetItemCount(shopInfo.Item_InternalId);
                int needcount = reqValue;
                string _itemIcon = string.Format("Texture/ItemIcons/{0}", shopInfo.Image);
                GameObject rcbGo = AddRequirement(Requirement.ITEM, _itemIcon, idStr, have, needcount,
                                                    new EventDelegate(GetMoreOfItemPressed));
                // A missing item does not fail the check. It only records the shortfall and turns
                // on the resource popup.
                if (have < needcount)
                {
                    bshowPopup = true;
                    m_lackRes.Add(_itemIcon, needcount - have);
                }
            }
            else
            {
                string typestr = string.Empty;
                if (idStr != string.Empty)
                {
                    // An empty idStr leaves typestr empty, and the lookup key becomes "_" plus the
                    // level.
                    if (ConfigManager.inst.DB_Building.GetData(int.Parse(idStr)) != null)
                        typestr = ConfigManager.inst.DB_Building.GetData(int.Parse(idStr)).Building_Type;
                }

                BuildingInfo det = ConfigManager.inst.DB_Building.GetData(typestr + "_" + reqValue.ToString());
                // -1 means the player owns no building of this type.
                int curstatue = CityManager.inst.GetHighestBuildingLevelFor(typestr);

                int _reqlevel = reqValue;
                GameObject rcbGo = null;

                string _icon = "Prefab/UI/BuildingPrefab/ui_" + det.Building_ImagePath + "_l1";
                // With the building owned, the go-to button focuses it. With none owned, it
                // focuses a free plot in that building's zone. Both close this dialog first and
                // send a serialized command to LinkerHub.
                if (curstatue != -1)
                {
      
                    rcbGo = AddRequirement(Requirement.BUILDING, _icon, Utils.XLAT(det.Building_LOC_ID), curstatue, _reqlevel,
                        new EventDelegate(
                            delegate ()
                            {
                                UIManager.inst.cityCamera.UseBoundary = true;
                                this.OnCloseBtnPressed();
                                LPFocusBuilding command = new LPFocusBuilding();
                                command.buildingType = det.Building_LOC_ID.Replace("_name", string.Empty);
                                string jsonCmd = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(command);
                                LinkerPara param = new LinkerPara();
                                param.classname = "LPFocusBuilding";
                                param.content = jsonCmd;
                                string jsonparam = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(param);
                                LinkerHub.Instance.Distribute(jsonparam);
                            }));
                }
                else
                {
                    rcbGo = AddRequirement(Requirement.BUILDING, _icon, Utils.XLAT(det.Building_LOC_ID), curstatue, _reqlevel,
                        new EventDelegate(
                            delegate ()
                            {
                                UIManager.inst.cityCamera.UseBoundary = true;
                                this.OnCloseBtnPressed();
                                LPFocusPlot targetcommand = new LPFocusPlot();
                                // Zone "1" is used for "rural" buildings and "2" for any other
                                // zone.
                                targetcommand.zone = (det.City_Zone == "rural") ? "1" : "2";
                                targetcommand.buildingType = det.Type;
                                string targetjsonCmd = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(targetcommand);
                                LinkerPara targetparam = new LinkerPara();
                                targetparam.classname = "LPFocusPlot";
                                targetparam.content = targetjsonCmd;
                                string targetjsonparam = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(targetparam);
                                LinkerHub.Instance.Distribute(targetjsonparam);
                            }));
                }

                    
                if (curstatue < _reqlevel)
                {
                    bcanBuilding = false;
                }
            }
        }

        return bcanBuilding;
    }
    

    /// <summary>
    /// Adds to unlockLegends every legend whose first required building is at _level. The list is
    /// not cleared here, so repeated calls append again.
    /// </summary>
    private void GetWillUnlockedHero()
    {
        List<LegendInfo> legendinfos = ConfigManager.inst.DB_Legend.Legends;
        for (int i = 0; i < legendinfos.Count; i++)
        {
            LegendInfo _info = legendinfos[i];
            var _building = ConfigManager.inst.DB_Building.GetData(_info.require.RequireBuildings()[0].internalID);
            if(_building.Building_Lvl == _level)
            {
                unlockLegends.Add(_info);
            }
        }
    }
    List<LegendInfo> unlockLegends = new List<LegendInfo>();

    #endregion

    /// <summary>
    /// Only a job that adds a build queue triggers a rebuild, which refreshes the queue row and
    /// button states.
    /// </summary>
    void OnJobCreate(long jobID)
    {
        JobHandle h = JobManager.Instance.GetJob(jobID);
        if (h.GetJobEvent() == JobEvent.JOB_ONE_MORE_BUILD_QUEUE)
        {
            Init();
        }
    }

    /// <summary>
    /// Only stores the parameters. The rows are built later by OnShow through Init.
    /// </summary>
    public override void OnOpen (UIControler.UIParameter orgParam )
    {
        base.OnOpen(orgParam);
        Parameter iParam = orgParam as Parameter;
        _buildingid = iParam.buildingid;
        _level = iParam.tarLevel;
        _targetPlot = iParam.targetPlot;

    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Each subscription here is removed in OnHide. Without that, a hidden dialog would keep
        // rebuilding on city events.
        DBManager.inst.DB_CityMap.onDataChanged += OnCityDataChange;
        CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;

        if(null != _targetPlot)
        {
            // A preview is drawn only for a new building on a plot; upgrades pass no plot.
            CitadelSystem.inst.CreateBuildingPreview(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId);
        }
        Init();
    }

    /// <summary>
    /// Subscribed but empty, so resource changes alone do not refresh the displayed amounts.
    /// </summary>
    void OnResourcesUpdated(long food , long wood , long silver , long ore , long gold )
    {
    }

    void OnCityDataChange(DB.CityMapData iData)
    {
        Init();
    }

    void OnJobRemove(long jobID)
    {
        // The rebuild is deferred to the end of the frame, so changes made later in this frame are
        // included.
        Utils.ExecuteAtTheEndOfFrame(Init);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Removes the plot preview made in OnShow.
        CitadelSystem.inst.DeleteBuildingPreview();
        DBManager.inst.DB_CityMap.onDataChanged -= OnCityDataChange;
        CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
    }
}
