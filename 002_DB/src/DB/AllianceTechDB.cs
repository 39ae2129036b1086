/*
 * Tracks an alliance's technology research entries keyed by research id. It also keeps two caches
 * for the UI: the highest researched level per research type, and the research types seen per
 * tier. Update reads research_id from each record and refreshes an existing entry or adds a new
 * one. Each create or update goes through Publish_OnDataChanged, which refreshes the caches before
 * listeners run. Static tech details come from ConfigManager.inst.DB_AllianceTech through each
 * entry's info. Removal deletes the entry and raises onDataRemoved, and a research id of 0 is
 * treated as no key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class AllianceTechDB
    {
        public const string ALLIANCE_TECH_DB_KEY = "alliance_tech";

        /// <summary>
        /// onDataChanged follows the create, update and onDataRemove publishers; onDataRemoved is
        /// raised by Remove and does not trigger onDataChanged.
        /// </summary>
        public event Action<int> onDataChanged;
        public event Action<int> onDataUpdate;
        public event Action<int> onDataCreate;
        public event Action<int> onDataRemove;
        public event Action<int> onDataRemoved;

        /// <summary>
        /// Sorted by research id, so enumeration runs from the lowest id upward.
        /// </summary>
        private SortedDictionary<int, AllianceTechData> _datas = new SortedDictionary<int, AllianceTechData>();

        // Local cache data. Only has current level data(researched) with key Type.
        private Dictionary<string, AllianceTechData> _curLevelByType = new Dictionary<string, AllianceTechData>();
        // Key the Tier contain types.
        private Dictionary<int, List<string>> _typesByTier = new Dictionary<int, List<string>>();

        /// <summary>
        /// Returns the research id of the first entry, in ascending id order, whose jobId is
        /// nonzero, or 0 when none has a job; e.g. entries 101 with job 0 and 205 with job 77 give
        /// 205.
        /// </summary>
        public int researchingId
        {
            get
            {
                foreach (AllianceTechData data in _datas.Values)
                {
                    if (data.jobId == 0) continue;
                    return data.researchId;
                }
                return 0;
            }
        }


        #region EVENT
        /// <summary>
        /// The caches are refreshed before listeners run, so handlers can already read the new
        /// state through GetCurAllicenTechByType and the tier lookups.
        /// </summary>
        public void Publish_OnDataChanged(int allianceTechId)
        {
            UpdateLocalData(allianceTechId);
            if (onDataChanged != null)
                onDataChanged(allianceTechId);
        }

        public void Publish_OnDataCreate(int allianceTechId)
        {
            if (onDataCreate != null)
                onDataCreate(allianceTechId);
            Publish_OnDataChanged(allianceTechId);
        }

        public void Publish_OnDataUpdate(int allianceTechId)
        {
            if (onDataUpdate != null)
                onDataUpdate(allianceTechId);
            Publish_OnDataChanged(allianceTechId);
        }

        public void Publish_OnDataRemove(int allianceTechId)
        {
            if (onDataRemove != null)
                onDataRemove(allianceTechId);
            Publish_OnDataChanged(allianceTechId);
        }

        public void Publish_OnDataRemoved(int allianceTechId)
        {
            if (onDataRemoved != null)
                onDataRemoved(allianceTechId);
        }
        #endregion

        /// <summary>
        /// Stores only entries that decode, carry a nonzero research id and are not yet stored; for
        /// a duplicate id the first stored instance is kept.
        /// </summary>
        bool Add(object orgData, long updateTime)
        {
            Hashtable data = null;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;

            AllianceTechData td = new AllianceTechData();
            if (td.Decode(data, updateTime) && td.researchId != 0 && !_datas.ContainsKey(td.researchId))
            {
                _datas.Add(td.researchId, td);
                Publish_OnDataCreate(td.researchId);
                return true;
            }

            return false;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable data = null;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;

            int key = CheckKeyFromData(data);
            // A record without a usable research_id yields 0 and is rejected before any lookup.
            if (key == 0)
                return false;

            if (_datas.ContainsKey(key))
            {
                if (_datas[key].Decode(data, updateTime))
                {
                    Publish_OnDataUpdate(key);
                    return true;
                }
                return false;
            }

            return Add(orgData, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                Update(datas[i], updateTime);
            }
        }

        /// <summary>
        /// The stored entry's CheckUpdateTime must accept the time. This path raises onDataRemoved
        /// only and does not go through Publish_OnDataChanged, so UpdateLocalData does not run for
        /// it.
        /// </summary>
        public bool Remove(int id, long updateTime)
        {
            if (this._datas.ContainsKey(id) && this._datas[id].CheckUpdateTime(updateTime))
            {
                this._datas.Remove(id);
                Publish_OnDataRemoved(id);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                // A removal record may be a bare int or a Hashtable with research_id; anything
                // else gives 0, which matches no stored entry because Add never stores id 0.
                int id = CheckKeyFromData(datas[i]);
                Remove(id, updateTime);
            }
        }

        public AllianceTechData Get(int id)
        {
            // Id 0 is INVALID_ID and is never stored, so null is returned without a lookup.
            if (id == 0)
                return null;

            if (_datas.ContainsKey(id))
            {
                return (AllianceTechData)_datas[id];
            }
            return null;
        }

        /// <summary>
        /// Empties the entries and both caches together, without raising any event.
        /// </summary>
        public void Clear()
        {
            _datas.Clear();
            _curLevelByType.Clear();
            _typesByTier.Clear();
        }

        private int CheckKeyFromData(object orgData)
        {
            if (orgData == null)
                return 0;

            // A boxed int is taken as the research id itself.
            if (orgData is int)
                return int.Parse(orgData.ToString());

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return 0;

            int researchId = 0;
            // The value is converted through ToString and TryParse, so a numeric string such as
            // "305" gives 305 and non-numeric text gives 0.
            if (int.TryParse(data["research_id"].ToString(), out researchId))
            {
                return researchId;
            }
            return 0;
        }

        /// <summary>
        /// Update data of _currentLeveByType and _typesByTier.
        /// </summary>
        /// <param name="researchId">Research IDs.</param>
        private void UpdateLocalData(int researchId)
        {
            // Get researched Alliance Data.
            AllianceTechData atd = Get(researchId);
            // Update current level data.
            if (_curLevelByType.ContainsKey(atd.info.ResearchType))
            {
                // Keeps the highest level per research type: with level 2 cached for a type, a
                // level 3 entry replaces it while a level 1 entry leaves it in place.
                if (atd.info.Level > _curLevelByType[atd.info.ResearchType].info.Level)
                {
                    _curLevelByType[atd.info.ResearchType] = atd;
                }
            }
            else
            {
                _curLevelByType.Add(atd.info.ResearchType, atd);
            }
            // Update tier list.
            if (!_typesByTier.ContainsKey(atd.info.TierIndex))
            {
                // Creates the tier's type list on first use.
                _typesByTier.Add(atd.info.TierIndex, new List<string>());
            }
            // The list holds type names, not entries, so a type appears once per tier however many
            // of its levels are stored.
            if(!_typesByTier[atd.info.TierIndex].Contains(atd.info.ResearchType))
            {
                _typesByTier[atd.info.TierIndex].Add(atd.info.ResearchType);
            }
        }

        #region For UI
        /// <summary>
        /// 用類型獲取科技數據。 已轉換 null 的情況，當返回空時為 null.
        /// </summary>
        /// <param name="AllianceTechType">Type of the Alliance tech.</param>
        /// <returns></returns>
        public AllianceTechData GetCurAllicenTechByType(string AllianceTechType)
        {
            // Reads only the cache, so the result reflects the last entries that went through
            // Publish_OnDataChanged.
            if (_curLevelByType.ContainsKey(AllianceTechType))
            {
                return _curLevelByType[AllianceTechType];
            }
            return null;
        }

        /// <summary>
        /// 用 Tier 獲取一條在此 Tier 的已研究科技列表，依 Index 排序。
        /// </summary>
        /// <returns>The alliance tech list by tier.</returns>
        /// <param name="tier">Tier.</param>
        public List<AllianceTechData> GetAllianceTechListByTier(int tier)
        {
            // Returns null, not an empty list, for a tier with no cached type.
            if (_typesByTier.ContainsKey(tier) == false)
                return null;

            List<string> types = _typesByTier[tier];
            List<AllianceTechData> atds = new List<AllianceTechData>();
        
            for (int i = 0; i < types.Count; i++)
            {
                // Each type in a tier list has a cache entry, because UpdateLocalData fills both
                // caches in the same call and Clear empties them together.
                atds.Add(GetCurAllicenTechByType(types[i]));
            }

            // Sorted by the config Index, so the order follows the tech table rather than the
            // order in which types were researched.
            atds.Sort(delegate (AllianceTechData a, AllianceTechData b) {
                return a.info.Index.CompareTo(b.info.Index);
            });

            return atds;
        }

        /// <summary>
        /// 用 Tier 獲取一條在此 Tier 的科技 ID 列表。未研究的科技以該類型最低等級的 ID 代替。
        /// </summary>
        /// <returns>The alliance tech list by tier.</returns>
        /// <param name="tier">Tier.</param>
        public List<int> GetAllianceTechIdListByTier(int tier)
        {
            // Starts from every type the config defines for the tier, researched or not, and
            // returns null when the config gives none.
            List<AllianceTechInfo> types = ConfigManager.inst.DB_AllianceTech.GetTechTypeByTier(tier);
            if (types == null)
                return null;
            List<int> techIds = new List<int>();

            for (int i = 0; i < types.Count; i++)
            {
                AllianceTechData atd = GetCurAllicenTechByType(types[i].ResearchType);
                if (atd != null)
                {
                    techIds.Add(atd.researchId);
                }
                else
                {
                    // An unresearched type is filled with the config's lowest-level id, e.g. type
                    // A researched as 1203 and type B never researched give [1203, internalId of
                    // B's minimum-level info].
                    techIds.Add(ConfigManager.inst.DB_AllianceTech.GetMinTechInfoByType(types[i].ResearchType).internalId);
                }

            }
            return techIds;
        }
        #endregion
    }

    /// <summary>
    /// 聯盟科技資料，作為實體型別的資料，有自己的識別碼。
    /// 
    /// 表格：
    /// Key        | Property   | Type | Description
    /// research_id: int : 科技的唯一識別碼，由 DB 產生。
    /// alliance_id: long: 聯盟的 ID，
    /// </summary>
    public class AllianceTechData : BaseData
    {
        #region Constructor
        /// <summary>
        /// Static config details for this research id, looked up again on every Decode that passes
        /// its checks.
        /// </summary>
        public AllianceTechInfo info;

        public AllianceTechData()
        {
            

        }
        #endregion

        #region Public Methods
        public struct Params
        {
            public const string RESEARCH_ID = "research_id";
            public const string ALLIANCE_ID = "alliance_id";
            public const string DONATION = "donation";
            public const string JOB_ID = "job_id";
        }

        /// <summary>
        /// Research id 0 marks no entry; AllianceTechDB refuses to store it.
        /// </summary>
        public const int INVALID_ID = 0;

        int _researchId;
        long _allianceId;
        int _donation;
        int _level;
        long _jobId;

        public int researchId
        {
            get { return _researchId; }
            set { _researchId = value; }
        }

        public long allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }

        public int donation
        {
            get { return _donation; }
        }

        public int level
        {
            get { return _level; }
            set { _level = value; }
        }

        public long jobId
        {
            get { return _jobId; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
                return false;

            bool isChange = false;
            isChange |= DatabaseTools.UpdateData(data, Params.RESEARCH_ID, ref this._researchId);
            isChange |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref this._allianceId);
            isChange |= DatabaseTools.UpdateData(data, Params.DONATION, ref this._donation);
            isChange |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref this._jobId);

            // info is refreshed even when no field changed, so it always matches the current
            // researchId after a passing Decode.
            info = ConfigManager.inst.DB_AllianceTech.GetItem(this.researchId);

            return isChange;
        }

        /// <summary>
        /// Builds one line per field, each prefixed by tableCount tabs; e.g. tableCount 2 gives
        /// lines that start with two tab characters.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string tableStr = string.Empty;
            for (int i = 0; i < tableCount; i++)
            {
                tableStr += "\t";
            }

            string result = string.Empty;
            result += tableStr + "Research ID: " + researchId + "\n";
            result += tableStr + "Alliance ID: " + allianceId + "\n";
            result += tableStr + "Donation: " + donation + "\n";
            result += tableStr + "JOb ID: " + jobId + "\n";
            return result;
        }
        #endregion
    }
}
