/*
 * Drives two hospital effects and the hospital's ring buttons. A "can heal" effect on mHealingIcon
 * follows whether the city's hospital holds wounded troops, and it is refreshed on each city DB
 * change and on SetLevel. A "working" effect under effectroot follows whether any healing job
 * exists, checked every second through the Oscillator. VfxManager handles are kept in fields with
 * 0 meaning no effect, so each effect is created once and deleted once. AddActionButton builds its
 * list without calling the base version.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;

public class BuildingControllerHospital : BuildingControllerNew
{
    public GameObject mHealingIcon;
    /// <summary>
    /// Handle of the "can heal" effect; 0 means none is playing.
    /// </summary>
    private long vfxhandle;
    /// <summary>
    /// Last healing state seen, so CheckState only acts when the state flips.
    /// </summary>
    private bool haseffect;
    public Transform effectroot;
    private long workingvfxhandle;
    const string canhealingvfx = "Prefab/VFX/fx_yiyuanzhiliao_01";
    public const string hospitalworkingEffect = "Prefab/VFX/fx_yiyuanzhiliao_02";


    private void Start()
    {
        Oscillator.Instance.secondEvent += CheckState;
        DBManager.inst.DB_City.onDataChanged += HandleonDataChangedged;
    }
    private void OnDestroy()
    {
        Oscillator.Instance.secondEvent -= CheckState;
        DBManager.inst.DB_City.onDataChanged -= HandleonDataChangedged;
    }
    private void HandleonDataChangedged(long obj)
    {
        CityHealingTroopsInfo cti = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).hospitalTroops;
        ShowCanHealingIcon(cti.totalTroopsCount > 0);
    }


    private void ShowCanHealingIcon(bool show)
    {
        if (show)
        {
            if (vfxhandle == 0)
            {
                vfxhandle = VfxManager.Instance.CreateAndPlay(canhealingvfx, mHealingIcon.transform);
            }
        }
        else
        {
            if (vfxhandle != 0)
            {
                VfxManager.Instance.Delete(vfxhandle);
                vfxhandle = 0;
            }

        }

    }

    void CheckState(int obj)
    {
        var _isHealing = isHealing();
        if (_isHealing && !haseffect)
        {
            haseffect = true;
            if (workingvfxhandle == 0)
            {
                workingvfxhandle = VfxManager.Instance.CreateAndPlay(hospitalworkingEffect, effectroot);
            }
        }
        else if (!_isHealing && haseffect)
        {
            haseffect = false;
            if (workingvfxhandle != 0)
            {
                VfxManager.Instance.Delete(workingvfxhandle);
                workingvfxhandle = 0;
            }

        }

    }

    public override void SetLevel(int value)
    {
        base.SetLevel(value);

        CityHealingTroopsInfo cti = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).hospitalTroops;
        ShowCanHealingIcon(cti.totalTroopsCount > 0);
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        // The base method is skipped, so CCBPair has to be fetched here before any lookup.
        CCBPair = CityCircleBtnCollection.Instance.CircleBtnPair;
        ftl.Add(CCBPair["buildinginfo"]);

        // From level 30 on no upgrade button is offered.
        bool buildingUpgrade = mBuildingItem.mLevel < 30;
        bool deletePossiable = (mBuildingItem.mLevel > 0);
        bool building = false;
        int timeLeft = 0;
        long constructId = mBuildingItem.mBuildingJobID;
        if (constructId > 0)
        {
            JobHandle jobHandle = JobManager.Instance.GetUnfinishedJob(constructId);
            if (jobHandle != null)
            {
                building = true;
                timeLeft = jobHandle.LeftTime();
                // Free speed-up time is taken off the build time, e.g. 600 s left with 300 s free
                // gives 300 s; a result of 0 or less gives no gold speed-up button unless a
                // healing job supplies a time.
                timeLeft -= CityManager.inst.GetFreeSpeedUpTime();
                JobEvent jobEvent = jobHandle.GetJobEvent();
                // Only a running deconstruction hides the hospital button; other building jobs
                // leave it.
                if (jobEvent == JobEvent.JOB_BUILDING_DECONSTRUCTION)
                {
                    deletePossiable = false;
                }
            }
        }


        if (buildingUpgrade && !isHealing() && !building)
        {
            ftl.Add(CCBPair["buildingupgrade"]);
        }
     if (isHealing() || building)
        {
            ftl.Add(CCBPair["actionSpeedup"]);
            // When a healing job exists, its full remaining time replaces the building time, with
            // no free time taken off.
            JobHandle upgradeJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_HEALING_TROOPS);
            if (upgradeJob != null)
            {
                timeLeft = upgradeJob.LeftTime();
            }

            // The gold speed-up button appears only while time remains, and that time is passed to
            // the attachment.
            if (timeLeft > 0)
            {
                GameObject goldres = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment") as GameObject;
                GoldBoostResAttachment.GBRAData para = new GoldBoostResAttachment.GBRAData();
                para.remainTime = timeLeft;
                CityCircleBtnPara ccb = new CityCircleBtnPara(AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
                    new EventDelegate(CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, null, goldres, para);
                ftl.Add(ccb);
            }
        }
        if (deletePossiable)
        {
            ftl.Add(CCBPair["hospital"]);
        }

    }

    bool isHealing()
    {
        // Healing means the job dictionary exists and holds at least one job.
        Dictionary<long, JobHandle> jobHandles = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_HEALING_TROOPS);
        if (jobHandles != null && jobHandles.Count > 0)
        {
            return true;
        }
        return false;

    }
}
