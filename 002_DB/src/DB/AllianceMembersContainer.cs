/*
 * Holds the members of one alliance keyed by uid and turns server member records into creates,
 * updates and removals. Each change is announced through a typed event followed by onDataChanged.
 * The static UpdateDatas and RemoveDatas take a batch and read each record's alliance id. They
 * look that alliance up through DBManager.inst.DB_Alliance and forward the record to its members
 * container. Records whose alliance is not loaded are skipped, and the batch updateTime is checked
 * per member by Decode or CheckUpdateTime.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DB
{
    /// <summary>
    /// 血盟成員資料集合，用來存放屬於某個 AllianceData 的成員資料。
    /// 
    /// 作為 AllianceData 的成員屬性，相依於每個 AllianceData 實體，所以不需（亦不行）額外取得 UID。
    /// </summary>
    public class AllianceMembersContainer
    {
        /// <summary>
        /// Public so callers can read members directly; writing to it bypasses the events below.
        /// </summary>
        public Dictionary<long, AllianceMemberData> datas = new Dictionary<long, AllianceMemberData>();

        #region Constructor
        #endregion

        #region Public Event
        // When data is changed, either create, update or remove. 
        public event System.Action<AllianceMemberData> onDataChanged;
        // When data is updated, update event is published. 
        public event System.Action<AllianceMemberData> onDataUpdate;
        // When data is created, create event is published. 
        public event System.Action<AllianceMemberData> onDataCreate;
        // When data is removed, remove event is published. 
        public event System.Action<AllianceMemberData> onDataRemoved;

        // Publish event on data changed.
        // It also publish data changed event.
        void Publish_OnDataChanged(AllianceMemberData memeber)
        {
            if (this.onDataChanged != null)
                this.onDataChanged(memeber);
        }
        void Publish_OnDataUpdate(AllianceMemberData memeber)
        {
            if (this.onDataUpdate != null)
                this.onDataUpdate(memeber);

            Publish_OnDataChanged(memeber);
        }
        void Publish_OnDataCreate(AllianceMemberData memeber)
        {
            if (this.onDataCreate != null)
                this.onDataCreate(memeber);

            Publish_OnDataChanged(memeber);
        }
        void Publish_OnDataRemoved(AllianceMemberData memeber)
        {
            if (this.onDataRemoved != null)
                this.onDataRemoved(memeber);

            Publish_OnDataChanged(memeber);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// 更新異動的資料。
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            // The uid is read from the raw record before decoding, so the same uid decides both
            // the lookup and the dictionary key of a new member.
            long uid = AllianceMemberData.GetUid(orgData);
            if (this.datas.ContainsKey(uid) == true)
            {
                // An existing member raises onDataUpdate only when Decode reports a change; the
                // Decode result is returned as is.
                bool isUpdated = this.datas[uid].Decode(orgData, updateTime);
                if (isUpdated == true)
                    Publish_OnDataUpdate(this.datas[uid]);
                return isUpdated;
            }
            else
            {
                AllianceMemberData data = new AllianceMemberData();
                // A new member is stored only if Decode succeeds; otherwise the container is
                // untouched and false is returned.
                bool success = data.Decode(orgData, updateTime);
                if (success)
                {
                    this.datas.Add(uid, data);
                    Publish_OnDataCreate(data);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 移除異動的資料。
        /// </summary>
        public bool Remove(object orgData, long updateTime)
        {
            long uid = AllianceMemberData.GetUid(orgData);
            // The stored member's CheckUpdateTime must accept this time. The entry leaves the
            // dictionary before listeners are told, so Get(uid) inside a handler returns null.
            if (this.datas.ContainsKey(uid) == true && this.datas[uid].CheckUpdateTime(updateTime))
            {
                AllianceMemberData data = this.datas[uid];
                this.datas.Remove(uid);
                Publish_OnDataRemoved(data);
                return true;
            }
            return false;
        }

        public AllianceMemberData Get(long uid)
        {
            AllianceMemberData member = null;
            this.datas.TryGetValue(uid, out member);
            return member;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// 同時更新多個 AllianceMemberData。
        /// </summary>
        public static void UpdateDatas(object orgData, long updateTime)
        {
            if (orgData == null)
                return;

            ArrayList members = orgData as ArrayList;
            long allianceId;
            // Each record is routed on its own, so one batch can touch several alliances, e.g.
            // records for alliances 5 and 9 update both members containers when both alliances are
            // loaded.
            for(int i = 0; i < members.Count; ++i)
            {
                allianceId = AllianceMemberData.GetAllianceID(members[i]);
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(allianceId);
                if (alliance != null)
                    alliance.members.Update(members[i], updateTime);
            }
        }

        /// <summary>
        /// 同時移除多個 AllianceMemberData。
        /// </summary>
        public static void RemoveDatas(object orgData, long updateTime)
        {
            if (orgData == null)
                return;

            ArrayList members = orgData as ArrayList;
            long allianceId;
            for (int i = 0; i < members.Count; ++i)
            {
                allianceId = AllianceMemberData.GetAllianceID(members[i]);
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(allianceId);
                if (alliance != null)
                    alliance.members.Remove(members[i], updateTime);
            }
        }
        #endregion
    }
}
