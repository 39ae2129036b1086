/*
 * Shows a city building's details and offers to cancel or destroy it. OnOpen takes the
 * BuildingItem from the dialog parameter and looks up its BuildingInfo by type and level. OnShow
 * focuses the citadel view on the selected building, listens for job_complete and fills the UI,
 * and OnHide stops listening. UpdateUI writes the labels and rewires the left button for the
 * building's current job. Destroying goes through DestroyConfirmPopup and then
 * DestroyFinalConfirmPopup, and the final choice picks an instant deconstruction or one lasting
 * half the build time.
 */
using UnityEngine;
using DB;
using UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class BuildingInfoBaseDlg : UI.Dialog
{
    private const string CANCEL_BUILD_POPUP_ICON = "Texture/PopupIcon/Cancel_Build_Icon";

    public class Parameter : UI.Dialog.DialogParameter
    {
        public CityManager.BuildingItem buildingItem;
    }

    public UIWidget pivotWidget;
    public UILabel titleLabel;
    public UILabel levelLabel;
    public UILabel descriptionLabel;
    public UILabel subTitleLabel;

    public UIGrid bottomBtnGrid;

    public UIButton leftBtn;
    public UILabel leftBtnLabel;

    public UIButton rightBtn;
    public UILabel rightBtnLabel;

    protected BuildingInfo buildingInfo;
    protected CityManager.BuildingItem buildingItem;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // orgParam must be a BuildingInfoBaseDlg.Parameter: with any other type the as cast gives
        // null and reading buildingItem throws.
        buildingItem = (orgParam as BuildingInfoBaseDlg.Parameter).buildingItem;

        // The config key joins type and level, so a stronghold at level 5 reads stronghold_5;
        // OnJobCompleted builds the same key again.
        var infoKey = buildingItem.mType + "_" + buildingItem.mLevel.ToString();
        buildingInfo = ConfigManager.inst.DB_Building.GetData(infoKey);
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The focus target is BuildingController's static selection, not buildingItem.
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, pivotWidget);

        // Paired with RemoveEvent in OnHide; without that removal the hidden dialog would keep
        // receiving job completions.
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
    }

    public virtual void OnMoreInfoBtnClick()
    {
        BuildingInfoMoreInfoBasePopup.Parameter param = new BuildingInfoMoreInfoBasePopup.Parameter();
        param.info = this.buildingInfo;
        UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", param);
    }

    protected virtual void UpdateUI()
    {
        UpdateBasic();
        UpdateBtnState();

    }

    /// <summary>
    /// The value label shows benifitValue, then a sign prefix, then the absolute gap between the
    /// calculated final value and benifitValue: with value 10 and final 15 it is display(10), no
    /// prefix, display(5, true). The prefix is a minus whenever finalValue is zero or below,
    /// whatever the sign of the gap.
    /// </summary>
    protected virtual void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string baseBenefitID, string caclID, UITexture texture = null)
    {
        PropertyDefinition def = ConfigManager.inst.DB_Properties[benefitInternalID];

        nameLabel.text = def.Name;

        if (texture != null)
            BuilderFactory.Instance.HandyBuild((UIWidget)texture, def.ImagePath, (System.Action<bool>)null, true);

		float value = (float)benifitValue;
        string prefix = string.Empty;

		float baseValue = 0f;

		// The base total is read from the local benefit store under baseBenefitID, then run
		// through the calculation named by caclID.
		baseValue = DBManager.inst.DB_Local_Benefit.Get(baseBenefitID).total;


        float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue,caclID);
        prefix = finalValue > 0 ? string.Empty : "-";
        if (def.Format == PropertyDefinition.FormatType.Percent)
        {
            valueLabel.text = def.ConvertToDisplayString(value) + prefix + def.ConvertToDisplayString(System.Math.Abs(finalValue - value), true);
        }
        else
        {
            valueLabel.text = def.ConvertToDisplayString(value) + prefix + def.ConvertToDisplayString(System.Math.Abs(finalValue - value), true);
        }

    }

    protected virtual void UpdateBasic()
    {
        titleLabel.text = Utils.XLAT(buildingInfo.Building_LOC_ID);
        // The level is shown against a fixed cap of 30, and an NGUI colour tag greys the /30 part.
        levelLabel.text = string.Format("LV {0}[aaaaaa]/30", buildingInfo.Building_Lvl);
        descriptionLabel.text = Utils.XLAT(buildingInfo.Type + "_description");
        subTitleLabel.text = Utils.XLAT(buildingInfo.Type + "_name");
    }

    protected virtual void UpdateBtnState()
    {
        // Handlers are cleared first because UpdateUI runs again after each matching job
        // completion, and Add would otherwise stack duplicates.
        leftBtn.onClick.Clear();

        // A job id above zero means a job is attached: a deconstruction job offers its cancel, and
        // a construction job offers cancel upgrade.
        if (buildingItem.mBuildingJobID > 0)
        {
            leftBtn.gameObject.SetActive(true);

            if (JobManager.Instance.GetJob(buildingItem.mBuildingJobID).GetJobEvent() == JobEvent.JOB_BUILDING_DECONSTRUCTION)
            {
                leftBtnLabel.text = Utils.XLAT("construction_uppercase_cancel_deconstruction");
                leftBtn.onClick.Add(new EventDelegate(OnCancelDeConstructionClick));
            }
            else if (JobManager.Instance.GetJob(buildingItem.mBuildingJobID).GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION)
            {
                leftBtnLabel.text = Utils.XLAT("construction_uppercase_cancel_upgrade");
                leftBtn.onClick.Add(new EventDelegate(OnCancelConstructionClick));
            }
        }
        else
        {
            // Without a job, the left button offers destruction only when the config sets
            // Destrotyed to 1; otherwise the button is hidden.
            if (buildingInfo.Destrotyed == 1)
            {
                leftBtn.gameObject.SetActive(true);
                leftBtnLabel.text = Utils.XLAT("id_uppercase_destroy");
                leftBtn.onClick.Add(new EventDelegate(OnDeconstructionClick));
            }
            else
            {
                leftBtn.gameObject.SetActive(false);
            }
        }

        rightBtn.isEnabled = true;
        rightBtnLabel.text = Utils.XLAT("id_uppercase_more_info");

        // The grid is laid out again because the left button may have just been shown or hidden.
        bottomBtnGrid.repositionNow = true;
    }

    /// <summary>
    /// Starts the destroy flow. Each callback opens the final confirmation with its own bInstant
    /// flag and OnDestoryConfirmed as the callback.
    /// </summary>
    private void OnDeconstructionClick()
    {
        DestroyConfirmPopup.Parameter param = new DestroyConfirmPopup.Parameter();
        param.info = this.buildingInfo;
        param.normalConfirm = OnFinalDestroyCheckNormal;
        param.instanceConfirm = OnFinalDestroyCheckInstance;
        UIManager.inst.OpenPopup("BuildingInfo/DestroyConfirmPopup", param);
    }

    private void OnCancelConstructionClick()
    {
        var paras = new Dictionary<string, string>();
        paras.Add("building_name", Utils.XLAT(buildingInfo.Building_LOC_ID));
        MessageBoxWithIconAnd2Buttons box = PopupManager.Instance.Open<MessageBoxWithIconAnd2Buttons>("MessageBoxWithIconAnd2Buttons");

        // YES runs OnCancelConstructionYes and NO has no callback; the building name fills the
        // localized description through building_name.
        box.Initialize(Utils.XLAT("construction_uppercase_cancel_upgrade"),
                       I2.Loc.ScriptLocalization.GetWithPara("construction_cancel_upgrade_description", paras), "[ff0000] Only half of resource you spent for it will be returned.[-]",
                       "YES", "NO", OnCancelConstructionYes, null, CANCEL_BUILD_POPUP_ICON);
    }

    private void OnCancelConstructionYes()
    {
        // The dialog closes from the callback given to CancelBuild, so it stays open until
        // CityManager invokes that callback.
        CityManager.inst.CancelBuild(buildingItem.mID , () =>
            {
                UIManager.inst.CloseDlg();
            });
    }

    private void OnCancelDeConstructionClick()
    {
        CityManager.inst.CancelDeconstruct(buildingItem.mID , () =>
            {
                UIManager.inst.CloseDlg();
            });
    }

    private void CancelFinished()
    {
        UI.UIManager.inst.CloseDlg();
    }

    private void OnFinalDestroyCheckNormal()
    {


        UIManager.inst.OpenPopup("BuildingInfo/DestroyFinalConfirmPopup", new FinalDeconstructConfirmPopup.Parameter()
            {
                pinfo = buildingInfo,
                bInstant = false,
                instanceConfirm = OnDestoryConfirmed
            });
    }

    private void OnFinalDestroyCheckInstance()
    {
        UIManager.inst.OpenPopup("BuildingInfo/DestroyFinalConfirmPopup", new FinalDeconstructConfirmPopup.Parameter()
        {
            pinfo = buildingInfo,
            bInstant = true,
            instanceConfirm = OnDestoryConfirmed
        });
    }

    /// <summary>
    /// Receives the final popup's choice: true deconstructs instantly, and false runs the timed
    /// deconstruction.
    /// </summary>
    private void OnDestoryConfirmed(bool inst)
    {
        if (inst)
        {
            OnInstDestroyBtnPressed();
        }
        else
        {
            OnDestroyBtnPressed();
        }
    }

    private void OnInstDestroyBtnPressed()
    {
        // A duration of 0 requests the instant deconstruction; the callback closes every popup of
        // the flow and then this dialog.
        CityManager.inst.DeconstructBuilding(buildingItem.mID, 0 , () =>
            {
                UIManager.inst.CloseAllPopup();
                UI.UIManager.inst.CloseDlg();
            });
    }

    private void OnDestroyBtnPressed()
    {
        // The timed deconstruction lasts half the build time, for example 300 when Build_Time is
        // 600. If the queue reports itself full for that duration, a speed-up prompt opens and
        // nothing is deconstructed yet.
        if (BuildQueueManager.Instance.IsBuildQueueFull(buildingInfo.Build_Time / 2))
        {

            SpeedupConfimPopup popup = PopupManager.Instance.Open<SpeedupConfimPopup>("BuildingInfo/SpeedupConfimPopup");
            popup.InitUI(OnSpeedupConfirmYes);
        }
        else
        {
            CityManager.inst.DeconstructBuilding(buildingItem.mID, (int)buildingInfo.Build_Time / 2, () =>
                {
                    UIManager.inst.CloseAllPopup();
                    UI.UIManager.inst.CloseDlg();
                });
        }
    }

    private void OnSpeedupConfirmYes()
    {
        // Offers speed-up items for the job of the building that FindFluxBuilding returns, on the
        // upgrade timer; when none is found nothing opens.
        var buildItem = CityManager.inst.FindFluxBuilding();
        if (buildItem != null)
        {
            UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter()
            {
                jobId = buildItem.mBuildingJobID,
                speedupType = ItemBag.ItemType.speedup,
                timerType = TimerType.TIMER_UPGRADE
            });
        }
    }

    private void OnCancelBuildConfirmed()
    {
        CityManager.inst.CancelBuild(buildingItem.mID , () =>
            {
                UIManager.inst.CloseDlg();
            });
    }
    private void OnJobCompleted(object result)
    {
        // Only a Hashtable that carries a numeric event_type gets past the checks; anything else
        // is ignored.
        var hash = result as Hashtable;
        int eventType = 0;
        if (hash != null && hash.ContainsKey("event_type"))
        {
            if (int.TryParse(hash["event_type"].ToString(), out eventType))
            {
                if (eventType == 30 || eventType == 31)
                {
                    // Only event types 30 and 31 reach this line. building_id must be present and
                    // numeric, because long.Parse throws otherwise.
                    long buildingid = long.Parse(hash["building_id"].ToString());
                    if (buildingid == buildingItem.mID)
                    {
                        // BuildingInfo is read again from the item's current type and level, and
                        // the whole UI is redrawn so the labels and left button match the finished
                        // job.
                        buildingInfo = ConfigManager.inst.DB_Building.GetData(buildingItem.mType + "_" + buildingItem.mLevel.ToString());
                        this.UpdateUI();
                    }
                }
            }
        }
    }
}
