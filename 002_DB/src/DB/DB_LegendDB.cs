/*
 * Keeps the current player's heroes (legends) keyed by legend_id and decodes their rows from
 * server Hashtables. UpdateDatas passes each ArrayList row to Update, which drops rows of another
 * uid and then decodes into the stored LegendData or falls back to Add. RemoveDatas takes
 * legend_id from each row and deletes that hero. Status values follow LegendState and drive the
 * list, availability and recruit queries. Slot counts come from the player's city map data and the
 * game config. Changes raise onDataCreate, onDataUpdate or onDataRemove, each paired with
 * onDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace DB
{
    /// <summary>
    /// One hero row. Decode fills the fields from a server row, while Init sets only id, power and
    /// xp locally.
    /// </summary>
    public class LegendData : BaseData
    {
        /// <summary>
        /// Implicitly numbered 0 to 3 by declaration order, and cast to int to compare with the raw
        /// Status value in LegendDB.
        /// </summary>
        public enum LegendState
        {
            Free = 0,//可用状态，自由
            Battle,
            Defend,//防御状态
            Dismiss,//离职
        }

        public struct Params
        {
            public const string KEY = "legend";
            public const string UID = "uid";
            public const string LEGEND_ID = "legend_id";
            public const string WORLD_ID = "world_id";
            public const string XP = "xp";
            public const string POWER = "power";
            public const string SKILL = "skill";
            public const string STATUS = "status";//0 表有 1表行军中 2 驻守 3 重招
            public const string MARCH_ID = "march_id";
            public const string ALTAR_ID = "altar_id";
            public const string C_TIME = "ctime";
            public const string LEVEL = "level";
        }

        /// <summary>
        /// 无效的武将ID
        /// </summary>
        public const long INVALID_ID =0;
        /// <summary>
        /// 无效的技能ID
        /// </summary>
        public const int INVALID_SKILL_ID = 0;
        /// <summary>
        /// Caps how many skill entries Decode parses from a row.
        /// </summary>
        public const int MAX_SKILL_COUNT = 3;

        long _uid;
        int _legendId;
        long _worldId;
        long _xp;
        long _power;
        int _status;
        long _marchId;
        long _altarId;
        long _ctime;
        /// <summary>
        /// Null until a non-empty skill list arrives, and set back to null by an empty list.
        /// </summary>
        int[] _skills;
        int _level;

        public long Uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        public int LegendID
        {
            get { return this._legendId; }
            set { this._legendId = value; }
        }

        public long WorldId
        {
            get { return this._worldId; }
            set { this._worldId = value; }
        }

        public long Xp
        {
            get { return this._xp; }
            set { this._xp = value; }
        }

        public long Power
        {
            get { return this._power; }
            set { this._power = value; }
        }

        public int Status
        {
            get { return this._status; }
            set { this._status = value; }
        }

        public long MarchId
        {
            get { return this._marchId; }
            set { this._marchId = value; }
        }

        public long AltarId
        {
            get { return this._altarId; }
            set { this._altarId = value; }
        }

        public long Ctime
        {
            get { return this._ctime; }
            set { this._ctime = value; }
        }

        public int[] Skills
        {
            get { return this._skills; }
            set { this._skills = value; }
        }

        /// <summary>
        /// Read-only; only Decode sets it, from the level field.
        /// </summary>
        public int Level
        {
            get { return this._level; }
        }

        #region
        //保存本地数据
        public void Init(int legendId, long power, long xp)
        {
            // Leaves uid, status, skills and every other field at their current values.
            this._legendId = legendId;
            this._power = power;
            this._xp = xp;
        }

        #endregion
        /// <summary>
        /// 解析
        /// </summary>
        /// <returns><c>true</c>, if decode was successfuled, <c>false</c> otherwise.</returns>
        /// <param name="orgData">Org data.</param>
        /// <param name="updateTime">Update time.</param>
        public bool Decode(object orgData, long updateTime)
        {
            // Decode first asks CheckUpdateTime and then stores updateTime in _updateTime itself.
            if (!CheckUpdateTime(updateTime))
            {
                return false;
            }
            _updateTime = updateTime;
            if (updateTime < _updateTime)
            {
                return false;
            }
            if (orgData == null)
            {
                return false;
            }
            // Data that prints as a number is rejected. A Hashtable's ToString is not numeric, so
            // normal rows pass.
            long parsedUid;
            if (long.TryParse(orgData.ToString(), out parsedUid))
            {
                return false;
            }
            Hashtable hash = orgData as Hashtable;
            if (hash == null)
            {
                return false;
            }

            // reslut becomes true when any UpdateData call returns true or when a skill list is
            // present.
            bool reslut = false;
            reslut |= DatabaseTools.UpdateData(hash, Params.UID, ref _uid);
            reslut |= DatabaseTools.UpdateData(hash, Params.LEGEND_ID, ref _legendId);
            reslut |= DatabaseTools.UpdateData(hash, Params.WORLD_ID, ref _worldId);
            reslut |= DatabaseTools.UpdateData(hash, Params.XP, ref _xp);
            reslut |= DatabaseTools.UpdateData(hash, Params.POWER, ref _power);
            reslut |= DatabaseTools.UpdateData(hash, Params.STATUS, ref _status);
            reslut |= DatabaseTools.UpdateData(hash, Params.MARCH_ID, ref _marchId);
            reslut |= DatabaseTools.UpdateData(hash, Params.ALTAR_ID, ref _altarId);
            reslut |= DatabaseTools.UpdateData(hash, Params.C_TIME, ref _ctime);
            reslut |= DatabaseTools.UpdateData(hash, Params.LEVEL, ref _level);
            ArrayList skillsData = null;
            // When the skill entry yields no list, _skills is left as it was.
            DatabaseTools.CheckAndParseOrgData(hash[Params.SKILL], out skillsData);
            if (skillsData != null)
            {
                reslut = true;
                if (skillsData.Count > 0)
                {
                    // The length follows the list count, while only the first MAX_SKILL_COUNT
                    // entries are parsed: a list of 5 gives a 5-slot array whose slots 3 and 4
                    // stay 0.
                    _skills = new int[skillsData.Count];
                    int index = 0;
                    for (index = 0; index < skillsData.Count && index < MAX_SKILL_COUNT; index++)
                    {
                        _skills[index] = int.Parse(skillsData[index].ToString());
                    }
                }
                else
                {
                    _skills = null;
                }
            }
            return reslut;
        }
    }

    public class LegendDB
    {
        /// <summary>
        /// Keyed by legend id widened to long; int ids passed by the query methods convert
        /// implicitly.
        /// </summary>
        private Dictionary<long, LegendData> datas = new Dictionary<long, LegendData>();

        public Dictionary<long, LegendData> Datas
        {
            get { return this.datas; }
        }

        public event Action<long> onDataChanged;
        private void Publish_OnDataChanged(long generalID)
        {
            if (onDataChanged != null)
            {
                onDataChanged(generalID);
            }
        }

        public event Action<long> onDataUpdate;
        public event Action<long> onDataRemove;
        public event Action<long> onDataCreate;

        private void Publish_OnDataCreate(long generalID)
        {
            if (onDataCreate != null)
            {
                onDataCreate(generalID);
            }
            Publish_OnDataChanged(generalID);
        }

        private void Publish_OnDataUpdate(long generalID)
        {
            if (onDataUpdate != null)
            {
                onDataUpdate(generalID);
            }
            Publish_OnDataChanged(generalID);
        }

        /// <summary>
        /// Unlike create and update, onDataChanged fires before onDataRemove here, and both run
        /// after Remove has deleted the entry.
        /// </summary>
        private void Publish_OnDataRemove(long generalID)
        {
            Publish_OnDataChanged(generalID);
            if (onDataRemove != null)
            {
                onDataRemove(generalID);
            }
        }

        /// <summary>
        /// 进行一个武将增加
        /// </summary>
        /// <returns><c>true</c>, if add was successfuled, <c>false</c> otherwise.</returns>
        /// <param name="orgData">Org data.</param>
        /// <param name="updateTime">Update time.</param>
        private bool Add(object orgData, long updateTime)
        {

            // Drops rows of another player, then stores the decoded hero under its LegendID only
            // if that id is not already present.
            if (orgData == null)
            {
                return false;
            }
            Hashtable orgHash = orgData as Hashtable;
            if (orgHash == null)
            {
                return false;
            }
            // The row must carry a numeric uid; long.Parse throws on a missing or non-numeric
            // value.
            long userId = long.Parse(orgHash[LegendData.Params.UID].ToString());
            if (userId != PlayerData.inst.uid)
            {
                return false;
            }

            LegendData newData = new LegendData();
            if (newData.Decode(orgHash, updateTime))
            {
                // An already stored id is never replaced here; Update decodes into it instead.
                if (!datas.ContainsKey(newData.LegendID))
                {
                    datas.Add(newData.LegendID, newData);
                    Publish_OnDataCreate(newData.LegendID);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 进行一个武将更新
        /// </summary>
        /// <returns><c>true</c>, if update was ed, <c>false</c> otherwise.</returns>
        /// <param name="orgData">Org data.</param>
        /// <param name="updateTime">Update time.</param>
        private bool Update(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }
            Hashtable orgHash = orgData as Hashtable;
            if (orgHash == null)
            {
                return false;
            }
            long userId = long.Parse(orgHash[LegendData.Params.UID].ToString());
            if (userId != PlayerData.inst.uid)
            {
                return false;
            }

            // legend_id must be present and numeric, since long.Parse throws otherwise.
            long legendID = long.Parse(orgHash[LegendData.Params.LEGEND_ID].ToString());
            if (datas.ContainsKey(legendID))
            {
                // Decoding in place keeps the same LegendData object for anyone holding a
                // reference to it.
                if (datas[legendID].Decode(orgHash, updateTime))
                {
                    Publish_OnDataUpdate(legendID);
                    return true;
                }
                return false;
            }
            else
            {
                return Add(orgData, updateTime);
            }
        }

        /// <summary>
        /// 武将更新
        /// </summary>
        /// <param name="orgDatas">Org datas.</param>
        /// <param name="updateTime">Update time.</param>
        public void UpdateDatas(object orgDatas, long updateTime = 0)
        {
            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas == null)
            {
                return;
            }
            for (int i = 0, imax = _orgDatas.Count; i < imax; i++)
            {
                Update(_orgDatas[i], updateTime);
            }
        }

        /// <summary>
        /// 武将移除
        /// </summary>
        /// <returns><c>true</c>, if remove was successfuled, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="updateTime">Update time.</param>
        private bool Remove(long id, long updateTime = 0)
        {
            // A remove event is published here, so subscribers are told when a hero leaves.
            if (datas.ContainsKey(id) && datas[id].CheckUpdateTime(updateTime))
            {
                // The entry is gone before the events fire, so handlers no longer find the id in
                // Datas.
                datas.Remove(id);
                Publish_OnDataRemove(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取武将
        /// </summary>
        /// <returns>The legend.</returns>
        /// <param name="legendId">Legend identifier.</param>
        public LegendData GetLegend(long legendId)
        {
            // The indexer throws KeyNotFoundException for an unknown id, whereas
            // GetLegendDataByLegendID returns null.
            return datas[legendId];
        }

        /// <summary>
        /// 根据状态数据
        /// </summary>
        /// <returns>The legend list.</returns>
        /// <param name="status">Status.</param>
        public List<long> GetLegendList(int status)
        {
            // Returns the ids whose raw status equals status; for example, 1 (Battle) lists the
            // marching heroes.
            List<long> legendList = new List<long>();
            foreach (long key in datas.Keys)
            {
                if (datas[key].Status == status)
                {
                    legendList.Add(key);
                }
            }
            return legendList;
        }

        /// <summary>
        /// 获取状态列表
        /// </summary>
        /// <returns>The current legend.</returns>
        /// <param name="status">Status.</param>
        public List<LegendData> GetCurrentLegend(int status)
        {
            List<LegendData> legendList = new List<LegendData>();
            foreach (LegendData leg in datas.Values)
            {
                if (leg.Status == status)
                {
                    legendList.Add(leg);
                }
            }
            return legendList;
        }

        /// <summary>
        /// 检查武将是否可用
        /// </summary>
        /// <returns><c>true</c>, if legend is aviable was checked, <c>false</c> otherwise.</returns>
        /// <param name="legendId">Legend identifier.</param>
        public bool CheckLegendIsAviable(int legendId)
        {
            // Throws for an id that is not stored; true only for status 0 (Free).
            LegendData legendData = datas[legendId];
            return legendData.Status == (int)LegendData.LegendState.Free;
        }

        /// <summary>
        /// 检查 武将行军中
        /// </summary>
        /// <returns><c>true</c>, if legend is marching was checked, <c>false</c> otherwise.</returns>
        /// <param name="legendId">Legend identifier.</param>
        public bool CheckLegendIsMarching(int legendId)
        {
            LegendData legendData = datas[legendId];
            return legendData.Status == (int)LegendData.LegendState.Battle;
        }

        /// <summary>
        /// 武将被招募状态
        /// </summary>
        /// <returns><c>true</c>, if legend is under recruit was checked, <c>false</c> otherwise.</returns>
        /// <param name="legendId">Legend identifier.</param>
        public bool CheckLegendIsUnderRecruit(int legendId)
        {
            // True for any stored hero whose status is not Dismiss. It builds the full list first
            // and then scans it.
            bool result = false;
            List<LegendData> legends = GetTotalUnderRecruitLegends();
            for (int i = 0; i < legends.Count; i++)
            {
                if (legends[i].LegendID == legendId)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取总共拥有的武将列表
        /// </summary>
        /// <returns>The total under recruit legends.</returns>
        public List<LegendData> GetTotalUnderRecruitLegends()
        {
            List<LegendData> legendList = new List<LegendData>();
            foreach (LegendData leg in datas.Values)
            {
                // Every status except Dismiss (3) counts as held, including marching and defending
                // heroes.
                if (leg.Status != (int)LegendData.LegendState.Dismiss)
                {
                    legendList.Add(leg);
                }
            }
            return legendList;
        }

        /// <summary>
        /// 获取武将data根据legendId
        /// </summary>
        /// <returns>The legend data by legend I.</returns>
        /// <param name="legend_id">Legend_id.</param>
        public LegendData GetLegendDataByLegendID(int legend_id)
        {
            // Scans the values comparing LegendID and returns null when none matches, unlike
            // GetLegend.
            foreach (LegendData data in datas.Values)
            {
                if (data.LegendID == legend_id)
                {
                    return data;
                }
            }
            return null;
        }

        public void RemoveDatas(object orgDatas, long updateTime = 0)
        {
            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas == null)
            {
                return;
            }
            for (int i = 0, imax = _orgDatas.Count; i < imax; i++)
            {
                // Each row needs a numeric legend_id; this loop applies no uid filter.
                Hashtable item = _orgDatas[i] as Hashtable;
                Remove(long.Parse(item[LegendData.Params.LEGEND_ID].ToString()), updateTime);
            }
        }

        /// <summary>
        /// 武将满槽状态
        /// </summary>
        /// <returns><c>true</c>, if legend is full was ed, <c>false</c> otherwise.</returns>
        public bool IsMaxSlot()
        {
            // Compares the city's slot count with the legend_slot_number_max config value: 6
            // against 6 gives true, 5 against 6 gives false.
            int slotNum = GetSlotNum();
            int maxSlot = ConfigManager.inst.DB_GameConfig.GetData("legend_slot_number_max").ValueInt;
            return maxSlot == slotNum;
        }

        /// <summary>
        /// 获取当前武将状态
        /// </summary>
        /// <returns><c>true</c>, if current legend full was ed, <c>false</c> otherwise.</returns>
        public bool IsMaxLegendCount()
        {
            int slotNum = GetSlotNum();
            List<LegendData> legends = GetTotalUnderRecruitLegends();
            // True only when the number of non-dismissed heroes equals the slot count, for example
            // 4 heroes and 4 slots.
            return legends.Count == slotNum;
        }

        /// <summary>
        /// 获取武将位置数目
        /// </summary>
        /// <returns>The slot number.</returns>
        public int GetSlotNum()
        {
            // Searches the current player's city map entries for an in-building entry of type
            // slot_num. The break leaves only the inner loop, so a later city entry with slot_num
            // overwrites an earlier one. The result is 0 when none is found.
            List<CityMapData> cityList = DBManager.inst.DB_CityMap.GetByUid_CityId(PlayerData.inst.uid, PlayerData.inst.cityId);
            int slotNum = 0;
            foreach (var item in cityList)
            {
                List<InBuildingData> inBuildingDataList = item.inBuildingData;
                for (int i = 0; i < inBuildingDataList.Count; i++)
                {
                    InBuildingData data = inBuildingDataList[i];
                    if (data.type == "slot_num")
                    {
                        slotNum = int.Parse(data.value);
                        break;
                    }
                }
            }
            return slotNum;
        }
    }
}
