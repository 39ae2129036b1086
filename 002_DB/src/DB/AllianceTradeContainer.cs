/*
 * Stores an alliance's trade jobs keyed by an AllianceJobID composite identifier and routes server
 * batches to the right alliance. The static UpdateDatas and RemoveDatas decode each record's
 * identifier and find its alliance through DBManager.inst.DB_Alliance. They then forward the
 * record to that alliance's trades container, skipping alliances that are not loaded. Every lookup
 * reuses the single static m_Identifier, which each method fills just before using it as the key.
 * No events are raised.
 */
using System.Collections.Generic;
using System.Collections;

namespace DB
{
    public class AllianceTradeContainer
    {
        public Dictionary<AllianceJobID, AllianceTradeData> datas = new Dictionary<AllianceJobID, AllianceTradeData>();

        #region Static Methods
        /// <summary>
        /// Static scratch identifier shared by every container and both routers; each method
        /// overwrites it before use, so its content is only meaningful within the call in progress.
        /// </summary>
        static AllianceJobID m_Identifier = new AllianceJobID();

        /// <summary>
        /// 同時更新多個 AllianceTradeData。
        /// </summary>
        public static void UpdateDatas(object orgData, long updateTime)
        {
            if (orgData == null)
                return;

            ArrayList jobs = orgData as ArrayList;
            for (int i = 0; i < jobs.Count; ++i)
            {
                // The identifier is decoded here only to learn the alliance id; Update decodes it
                // again from the same record.
                m_Identifier.Decode(jobs[i]);
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
                if (alliance != null)
                    alliance.trades.Update(jobs[i], updateTime);
            }
        }

        /// <summary>
        /// 同時移除多個 AllianceTradeData。
        /// </summary>
        public static void RemoveDatas(object orgData, long updateTime)
        {
            if (orgData == null)
                return;

            ArrayList jobs = orgData as ArrayList;
            for (int i = 0; i < jobs.Count; ++i)
            {
                m_Identifier.Decode(jobs[i]);
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
                if (alliance != null)
                    alliance.trades.Remove(jobs[i], updateTime);
            }
        }
        #endregion

        /// <summary>
        /// Sets the scratch identifier from the three ids, so the result is the entry stored with
        /// the same alliance, user and job ids, or null.
        /// </summary>
        public AllianceTradeData Get(long alliance_id, long user_id, long job_id)
        {
            m_Identifier.Set(alliance_id, user_id, job_id);
            AllianceTradeData data = null;
            datas.TryGetValue(m_Identifier, out data);
            return data;
        }

        bool Update(object orgData, long updateTime)
        {
            m_Identifier.Decode(orgData);
            if (datas.ContainsKey(m_Identifier))
            {
                // For an existing job the result is whatever Decode reports: true when the time
                // check passed and a field changed.
                return datas[m_Identifier].Decode(orgData, updateTime);
            }

            AllianceTradeData data = new AllianceTradeData();
            if (data.Decode(orgData, updateTime))
            {
                // The entry is stored under the identifier decoded from this record at the start
                // of the call.
                datas.Add(m_Identifier, data);
                return true;
            }
            return false;
        }

        bool Remove(object orgData, long updateTime)
        {
            m_Identifier.Decode(orgData);
            // The stored job's CheckUpdateTime must accept the time, otherwise the job stays.
            if (datas.ContainsKey(m_Identifier) && datas[m_Identifier].CheckUpdateTime(updateTime))
            {
                datas.Remove(m_Identifier);
                return true;
            }
            return false;
        }
    }

    public class AllianceTradeData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_trade";
            public const string EXPIRE_TIME = "expire_time";
            public const string CLASS = "class";
        }

        // can be used as the compsite key to identify this jobs.
        public AllianceJobID identifier;
        public long expireTime;
        public string resourceClass;

        public bool Decode(object orgData, long updateTime)
        {
            // The time check and reset run before any field is read, so a record rejected by time
            // leaves the fields unchanged.
            if (!base.CheckAndResetUpdateTime(updateTime))
                return false;


            if (orgData == null)
                return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;

            bool isUpdated = false;
            // The identifier is decoded into the entry as well, so each entry also holds its own
            // composite key fields.
            isUpdated |= this.identifier.Decode(data);
            isUpdated |= DatabaseTools.UpdateData(data, Params.EXPIRE_TIME, ref this.expireTime);
            isUpdated |= DatabaseTools.UpdateData(data, Params.CLASS, ref this.resourceClass);


            return isUpdated;
        }
    }
}
