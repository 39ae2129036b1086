/*
 * Holds barracks logic shared by the training screens through one lazily created instance. Unlock
 * checks compare a unit's building requirement with the city's highest building level and its tech
 * requirement with the research rank. State queries read the building's job IDs from the city
 * manager and resolve them through the job manager. CollectBuilding plays the troop and sound
 * effects, sends the collect request, and shows a toast plus the caller's callback only when the
 * server reports success. Other helpers map building types to troop types, sort trainable units by
 * priority and add up trap counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public partial class BarracksManager
{
        /// <summary>
        /// RESEARCH and BUILDING are distinct bits, and ALL equals their sum (1 + 2 = 3).
        /// </summary>
        public enum BlockedType : int
        {
                NONE = 0,   
                RESEARCH = 1,
                BUILDING = 2,
                ALL = 3
        }

        static BarracksManager inst;
        /// <summary>
        /// Created on first access; every caller gets the same instance and its display state.
        /// </summary>
        public static BarracksManager Instance
        {
                get
                {
                        if (inst == null) inst = new BarracksManager();
                        return inst;
                }
        }

        private BarracksDisplayState currentDisplayState;
        public BarracksDisplayState CurrentDisplayState
        {
                get { return currentDisplayState; }
                set { currentDisplayState = value; }
        }
        /// <summary>
        /// Toggles between two states: ZERO becomes ONE, and any other value becomes ZERO.
        /// </summary>
        public void ChangeDisplayState()
        {
                if (currentDisplayState == BarracksDisplayState.ZERO)
                {
                        currentDisplayState = BarracksDisplayState.ONE;
                } else {
                        currentDisplayState = BarracksDisplayState.ZERO;
                }
        }

        /// <summary>
        /// Requirement_ID_1 is a numeric building config ID whose type is compared against
        /// Requirement_Value_1. Requirement_ID_2 is a numeric index into TechLevels whose tech rank
        /// must reach the required level. An empty ID skips that check, and a non-numeric one makes
        /// int.Parse throw. This must stay in step with GetBlockedType, which repeats the same two
        /// checks.
        /// </summary>
        public bool IsUnitUnlocked(int internalID)
        {
                Unit_StatisticsInfo _tsc = ConfigManager.inst.DB_Unit_Statistics.GetData(internalID);

                bool _reaResearc = false;
                bool _reaBuilding = false;
                if (_tsc.Requirement_ID_1.Length > 0)
                {
                        string _type = ConfigManager.inst.DB_Building.GetData(int.Parse(_tsc.Requirement_ID_1)).Type;
                        // The highest level among all buildings of that type counts, so one
                        // building meeting the level is enough.
                        if (CityManager.inst.GetHighestBuildingLevelFor(_type) < _tsc.Requirement_Value_1)
                        {
                                _reaBuilding = true;
                        }
                }

                if (_tsc.Requirement_ID_2.Length > 0)
                {
                        TechLevel _requestTech = ResearchManager.inst.TechLevels[int.Parse(_tsc.Requirement_ID_2)];
                        int _rank = ResearchManager.inst.Rank(_requestTech.Tech);
                        if (_rank < _requestTech.Level)
                        {
                                _reaResearc = true;
                        }
                }

                return !_reaBuilding && !_reaResearc;
        }

        /// <summary>
        /// Same checks as IsUnitUnlocked, but it reports which requirement blocks the unit. Both
        /// failing gives ALL before the single cases are tested, so NONE means exactly what
        /// IsUnitUnlocked reports as true.
        /// </summary>
        public BlockedType GetBlockedType(int internalID)
        {
                Unit_StatisticsInfo _tsc = ConfigManager.inst.DB_Unit_Statistics.GetData(internalID);

                bool _reaResearc = false;
                bool _reaBuilding = false;
                if (_tsc.Requirement_ID_1.Length > 0)
                {
                        string _type = ConfigManager.inst.DB_Building.GetData(int.Parse(_tsc.Requirement_ID_1)).Type;
                        if (CityManager.inst.GetHighestBuildingLevelFor(_type) < _tsc.Requirement_Value_1)
                        {
                                _reaBuilding = true;
                        }
                }

                if (_tsc.Requirement_ID_2.Length > 0)
                {
                        TechLevel _requestTech = ResearchManager.inst.TechLevels[int.Parse(_tsc.Requirement_ID_2)];
                        int _rank = ResearchManager.inst.Rank(_requestTech.Tech);
                        if (_rank < _requestTech.Level)
                        {
                                _reaResearc = true;
                        }
                }

                if (_reaResearc && _reaBuilding)
                {
                        return BlockedType.ALL;
                }

                if (_reaResearc)
                {
                        return BlockedType.RESEARCH;
                }

                if (_reaBuilding)
                {
                        return BlockedType.BUILDING;
                }

                return BlockedType.NONE;
        }

        /// <summary>
        /// True whenever the building's training job ID resolves to a job; this does not check
        /// whether that job is finished.
        /// </summary>
        public bool IsUnitTraining(long buildingID)
        {
                JobHandle _jobHandle = GetJobHandle(buildingID);
                if(_jobHandle != null)
                {
                        return true;
                }
                return false;
        }

        /// <summary>
        /// Reads the building's in-building flag directly; the building ID must exist in the city.
        /// </summary>
        public bool IsWaitingCollection(long buildingID) {
                return CityManager.inst.GetBuildingFromID(buildingID).mInBuilding;
        }

        /// <summary>
        /// Uses the building job ID, not the training job ID that GetJobHandle reads.
        /// </summary>
        public bool IsBuildingUpgrading(long buildingID)
        {
                CityManager.BuildingItem _building = CityManager.inst.GetBuildingFromID(buildingID);
                JobHandle _jobHandle = JobManager.Instance.GetJob(_building.mBuildingJobID);
                if(_jobHandle != null)
                {
                        return true;
                }
                return false;
        }

        /// <summary>
        /// Returns null when the training job ID does not resolve to a job.
        /// </summary>
        public JobHandle GetJobHandle(long buildingID)
        {
                CityManager.BuildingItem _building = CityManager.inst.GetBuildingFromID(buildingID);
                JobHandle _jobHandle = JobManager.Instance.GetJob(_building.mTrainingJobID);
                if(_jobHandle != null)
                {
                        return _jobHandle;
                }
                return null;
        }

        /// <summary>
        /// Unlike GetJobHandle, this asks only for an unfinished job. The job's data must be a
        /// Hashtable whose "troop_class" entry is a unit ID. It returns null when there is no
        /// unfinished job or the job has no data.
        /// </summary>
        public Unit_StatisticsInfo GetCurrentTrainningUnit(long buildingID)
        {
                CityManager.BuildingItem _building = CityManager.inst.GetBuildingFromID(buildingID);
                JobHandle _jobHandle = JobManager.Instance.GetUnfinishedJob(_building.mTrainingJobID);
                if(_jobHandle != null && _jobHandle.Data != null)
                {
                        Hashtable _hash = _jobHandle.Data as Hashtable;
                        string _internalID = _hash["troop_class"].ToString();
                        return ConfigManager.inst.DB_Unit_Statistics.GetData(_internalID);
                }
                return null;
        }

        /// <summary>
        /// Checks tiers _t1 to _t10 and keeps the last one that exists and is unlocked. Gaps are
        /// allowed: if t1–t3 are unlocked and t4 is locked, the result is "x_t3" for unitType "x".
        /// The result defaults to the t1 ID even if that tier is locked or missing.
        /// </summary>
        public string HighestUnitIDCanTrainOfUnitType(string unitType)
        {
                string _result = unitType + "_t1";
                for (int i = 1; i <= 10; i++) {
                        string _unitId = unitType + "_t"+ i.ToString();
                        Unit_StatisticsInfo _tsc = ConfigManager.inst.DB_Unit_Statistics.GetData(_unitId);
                        if (_tsc != null && IsUnitUnlocked(_tsc.internalId)) {
                                _result = _unitId;
                        }
                }
                return _result;
        }

        /// <summary>
        /// Scans from the highest priority down to index 1 and returns the first unlocked unit.
        /// Index 0 is returned without a check as the fallback, so the building type must have at
        /// least one unit.
        /// </summary>
        public string HighestUnitIDCanTrainOfBuildingType(string buildingType)
        {
                List<Unit_StatisticsInfo> _tscs = GetAllUnitsCanTrain(buildingType);
                for (int i = _tscs.Count - 1; i > 0; i--)
                {
                        if (IsUnitUnlocked(_tscs[i].internalId))
                        {
                                return _tscs[i].ID;
                        }
                }
                return _tscs[0].ID;
        }

        /// <summary>
        /// Returns null when the unit has no building requirement.
        /// </summary>
        public BuildingInfo GetRequireBuildingInfo(Unit_StatisticsInfo TSC)
        {
                if(TSC.Requirement_ID_1.Length > 0)
                {
                        return ConfigManager.inst.DB_Building.GetData(int.Parse(TSC.Requirement_ID_1));
                }
                return null;
        }

        /// <summary>
        /// Effect object that OnPowerSfxComplete clears and hides.
        /// </summary>
        private GameObject flySfx;
        /// <summary>
        /// Reads the waiting troop type and count from the first in-building entry before the
        /// request is sent. The toast after success therefore shows the pre-collection count, and
        /// the building must have at least one such entry.
        /// </summary>
        public void CollectBuilding(long buildingID, System.Action callBack = null)
        {
                DB.CityMapData _cityMapData = DB.DBManager.inst.DB_CityMap.Get(
                        new DB.CityMapKey(){ uid = PlayerData.inst.uid, cityId = PlayerData.inst.cityId, buildingId = buildingID });

                int tmpTroopCount = int.Parse(_cityMapData.inBuildingData[0].value);
                
                CityManager.BuildingItem _item = CityManager.inst.GetBuildingFromID(buildingID);
                BuildingInfo _bi = ConfigManager.inst.DB_Building.GetData(_item.mType, _item.mLevel);

                string _troopTypeId = _cityMapData.inBuildingData[0].type;
                
                Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(_troopTypeId);
                
                CityManager.BuildingItem _buildingItem = CityManager.inst.GetBuildingFromID(buildingID);
                BuildingController buildingControler = CitadelSystem.inst.GetBuildControllerFromBuildingItem(_buildingItem);
                Vector3 startPoint = buildingControler.transform.position;

                // Fortress output (traps) gets no marching animation; other buildings send troops
                // along the city path, with the troop type taken from the building type.
                if(_bi.Type != "fortress")
                {
                        CitadelSystem.inst.cityTroopAnimManager.SendTroops(
                                CitadelSystem.inst.cityTroopAnimManager.cityPath,
                                startPoint,
                                CitadelSystem.inst.cityTroopAnimManager.endPoint.position,
                                new CityTroopsAnimControler.Parameter() { troopType = GetTroopTypeByBuildingType(_bi.Type), troopsCount = tmpTroopCount }
                                        );
                }

                // The sound key is built from the building type, so each building type needs its
                // own harvest sound.
                AudioManager.Instance.PlaySound("sfx_harvest_" + _bi.Type);
                MessageHub.inst.GetPortByAction("City:collectTroop").SendRequest(Utils.Hash(
                        "city_id", CityManager.inst.GetCityID(), "building_id", buildingID
                        ), (bool bSuccess, object data) =>
                         {
                                 // The effect, the toast and callBack all run only on success; a
                                 // failed request produces none of them.
                                 if (bSuccess) {
                                         Shoot(buildingControler.transform, GameObject.Find("CityPower_VIP/Value").transform);
                                         // Traps and troops use separate toast keys and parameter
                                         // names ("trap_name" versus "troop_name"); both show for
                                         // 4 seconds.
                                         if(_bi.Type == "fortress")
                                         {
                                                 Dictionary<string,string> _trapsParam = new Dictionary<string,string>();
                                                 _trapsParam.Add("trap_name", Utils.XLAT(unit.Troop_Name_LOC_ID));
                                                 _trapsParam.Add("num", tmpTroopCount.ToString());
                                                 UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.GetWithPara("toast_trap_training_complete", _trapsParam), null, 4.0f);
                                         }else{
                                                 Dictionary<string,string> _troopsParam = new Dictionary<string,string>();
                                                 _troopsParam.Add("troop_name", Utils.XLAT(unit.Troop_Name_LOC_ID));
                                                 _troopsParam.Add("num", tmpTroopCount.ToString());
                                                 UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.GetWithPara("toast_troop_training_complete", _troopsParam), null, 4.0f);
                                         }

                                         if(callBack != null) callBack();
                                 }
                         }, true);
        }

        /// <summary>
        /// Unknown building types map to TroopType.invalid rather than throwing.
        /// </summary>
        public TroopType GetTroopTypeByBuildingType(string buildingType)
        {
                switch (buildingType)
                {
                        case "barracks":
                                return TroopType.class_infantry;
                        case "range":
                                return TroopType.class_ranged;
                        case "stables":
                                return TroopType.class_cavalry;
                        case "sanctum":
                                return TroopType.class_artyclose;
                        case "workshop":
                                return TroopType.class_artyfar;
                        case "fortress":
                                return TroopType.class_trap;
                        default:
                                return TroopType.invalid;
                }

        }

        /// <summary>
        /// Sorts the returned list in place by ascending Priority, so the last element has the
        /// highest priority. List.Sort is not stable, so units with equal Priority may come back in
        /// any order.
        /// </summary>
        public List<Unit_StatisticsInfo> GetAllUnitsCanTrain(string buildingType)
        {
                List<Unit_StatisticsInfo> _tscs = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType(buildingType);
                {
                        _tscs.Sort((Unit_StatisticsInfo x, Unit_StatisticsInfo y) =>
                        {
                                return x.Priority.CompareTo(y.Priority);
                        });
                }

                return _tscs;
        }

        /// <summary>
        /// Sums the current city's counts for every unit trained in the fortress; the result is 0
        /// when there are none.
        /// </summary>
        public int GetTotalTrapNum()
        {
                List<Unit_StatisticsInfo> _tscs = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType("fortress");
                int totalNum = 0;
                foreach(Unit_StatisticsInfo TSC in _tscs)
                {
                        totalNum += DB.DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.GetTroopsCount(TSC.ID);
                }
                return totalNum;
        }

        /// <summary>
        /// Projects a city-world position to screen space with the city camera and drops the depth.
        /// It then maps that point to a world position on the UI camera and returns it in the UI
        /// camera's local space.
        /// </summary>
        private Vector3 GetBeginPosition(Transform origin)
        {
                Camera _uiCamera = UIManager.inst.ui2DCamera;
                Camera _cityCamera = UIManager.inst.cityCamera.GetComponent<Camera>();
                Vector3 _pos = _cityCamera.WorldToScreenPoint(origin.position);
                _pos.z = 0;
                return _uiCamera.transform.InverseTransformPoint(_uiCamera.ScreenToWorldPoint(_pos));
        }

        void OnPowerSfxComplete()
        {
                //update hero Mini
                UIManager.inst.publicHUD.heroMiniDlg.PlayAnimation();

                // Clear(true) also clears particles in child systems, so nothing stays visible
                // when the object is reactivated.
                ParticleSystem[] ps = flySfx.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; i++)
                {
                        ps[i].Clear(true);
                }

                flySfx.SetActive(false);
        }

        //return the unit name which a needed building needed exactly
        public string GetBuildingUnlockUnitName(string buildingType, int buildingLevel)
        {
                // Returns the first unit, in config order, whose building level requirement equals
                // buildingLevel exactly; a unit that needs a lower level does not match. Returns
                // an empty string when none matches.
                List<Unit_StatisticsInfo> _tscs = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType(buildingType);
                for (int i = 0; i < _tscs.Count; i++)
                {
                        if (_tscs[i].Requirement_Value_1 == buildingLevel)
                        {
                                return Utils.XLAT(_tscs[i].Troop_Name_LOC_ID);
                        }
                }
                return string.Empty;
        }
}
