/*
 * Keeps a client-side table of per-alliance statistic values. Each value is keyed by alliance id
 * plus stat name and kept in step with batches of server records. UpdateDatas and RemoveDatas
 * unpack an ArrayList of Hashtable records and hand each one to Update or Remove. Update decodes
 * the key, then either refreshes the stored AllianceInfoStatsData or falls through to Add. Each
 * accepted change raises a typed event, and creates and updates also raise onDataChanged
 * afterwards. The updateTime given with a batch is passed to each record's Decode or
 * CheckUpdateTime, which decide whether the change is applied.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class AllianceInfoStatsDB
    {
        public System.Action<AllianceInfoStatsData> onDataChanged;
        public System.Action<AllianceInfoStatsData> onDataCreated;
        public System.Action<AllianceInfoStatsData> onDataUpdated;
        public System.Action<AllianceInfoStatsData> onDataRemoved;

        /// <summary>
        /// Key is a struct with no Equals override, so lookups compare both alliance id and name by
        /// value; two records match only when both fields are equal.
        /// </summary>
        private Dictionary<AllianceInfoStatsData.Key, AllianceInfoStatsData> m_StatsDict = new Dictionary<AllianceInfoStatsData.Key, AllianceInfoStatsData>();

        /// <summary>
        /// Input that is not an ArrayList is ignored. Each element is processed on its own, so an
        /// element that fails to apply does not stop the rest of the batch.
        /// </summary>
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

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                Hashtable data = datas[i] as Hashtable;
                // Only the key fields are decoded from a removal record, so it needs alliance_id
                // and name but no value.
                AllianceInfoStatsData.Key key = new AllianceInfoStatsData.Key();
                key.Decode(data);
                Remove(key, updateTime);
            }
        }

        public AllianceInfoStatsData Get(AllianceInfoStatsData.Key key)
        {
            AllianceInfoStatsData data = null;
            m_StatsDict.TryGetValue(key, out data);
            return data;
        }

        /// <summary>
        /// Builds the key on the fly, e.g. (7, "kills") finds the entry stored from a record whose
        /// alliance_id is 7 and whose name is "kills".
        /// </summary>
        public AllianceInfoStatsData Get(long allianceId, string name)
        {
            AllianceInfoStatsData.Key key = new AllianceInfoStatsData.Key(allianceId, name);
            return Get(key);
        }

        void PublishDataChangedEvent(AllianceInfoStatsData data)
        {
            if (onDataChanged != null)
                onDataChanged(data);
        }

        void PublishDataCreatedEvent(AllianceInfoStatsData data)
        {
            if (onDataCreated != null)
                onDataCreated(data);
            PublishDataChangedEvent(data);
        }

        void PublishDataUpdatedEvent(AllianceInfoStatsData data)
        {
            if (onDataUpdated != null)
                onDataUpdated(data);
            PublishDataChangedEvent(data);
        }

        /// <summary>
        /// Unlike the create and update publishers, removal raises only onDataRemoved and not
        /// onDataChanged, so listeners on onDataChanged alone do not see deletions.
        /// </summary>
        void PublishDataRemovedEvent(AllianceInfoStatsData data)
        {
            if (onDataRemoved != null)
                onDataRemoved(data);
        }

        bool Update(object orgData, long updateTime)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            AllianceInfoStatsData.Key key = new AllianceInfoStatsData.Key();
            key.Decode(data);
            // For an existing entry the update event fires only when Decode reports a changed
            // field; an identical record, or one the time check rejects, returns false without
            // events.
            AllianceInfoStatsData statsData = Get(key);
            if (statsData != null)
            {
                if (statsData.Decode(data, updateTime))
                {
                    PublishDataUpdatedEvent(statsData);
                    return true;
                }
                return false;
            }
            return Add(orgData, updateTime);
        }

        bool Add(object orgData, long updateTime)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            AllianceInfoStatsData cmsData = new AllianceInfoStatsData();
            // The key comes from the freshly decoded record; if that key is already stored the new
            // object is discarded and the first stored instance stays.
            if (cmsData.Decode(data, updateTime) && !m_StatsDict.ContainsKey(cmsData.key))
            {
                m_StatsDict.Add(cmsData.key, cmsData);
                PublishDataCreatedEvent(cmsData);
                return true;
            }
            return false;
        }

        bool Remove(AllianceInfoStatsData.Key key, long updateTime)
        {
            AllianceInfoStatsData data = Get(key);
            // The stored entry's CheckUpdateTime must accept this batch's time, otherwise the
            // entry stays in the table.
            if (data != null && data.CheckUpdateTime(updateTime))
            {
                m_StatsDict.Remove(key);
                PublishDataRemovedEvent(data);
                return true;
            }
            return false;
        }
    }

    public class AllianceInfoStatsData : BaseData
    {
        #region Sub Type
        public struct Key
        {
            public Key(long allianceId, string name)
            {
                this._allianceId = allianceId;
                this._name = name;
            }

            private long _allianceId;
            public long allianceId
            {
                get { return _allianceId; }
            }

            private string _name;
            public string name
            {
                get { return _name; }
            }

            /// <summary>
            /// Writes into this struct's own fields, so the caller's local Key is what gets filled;
            /// returns true if either field changed.
            /// </summary>
            public bool Decode(Hashtable data)
            {
                bool isChange = false;
                isChange |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref _allianceId);
                isChange |= DatabaseTools.UpdateData(data, Params.NAME, ref _name);
                return isChange;
            }
        }

        public struct Params
        {
            public const string KEY = "alliance_info_stats";
            public const string ALLIANCE_ID = "alliance_id";
            public const string NAME = "name";
            public const string VALUE = "value";
        }
        #endregion

        private Key _key;
        public Key key
        {
            get { return _key; }
        }

        private long _value;
        public long value
        {
            get { return _value; }
        }

        #region Public Methods

        /// <summary>
        /// Rejects the record when CheckOrgDataAndUpdateTime fails; otherwise ORs the key and value
        /// results, so true means at least one of alliance id, name or value changed.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
                return false;

            bool isChange = false;
            isChange |= _key.Decode(data);
            isChange |= DatabaseTools.UpdateData(data, Params.VALUE, ref _value);
            return isChange;
        }
        #endregion

    }
}
