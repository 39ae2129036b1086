/*
 * Mirrors the alliance store, where each stock entry is keyed by alliance id plus item id and
 * holds a quantity. Batches arrive as ArrayLists of Hashtable records. UpdateDatas sends each
 * record to Update, which decodes the key, rejects it if either id is zero, then refreshes an
 * existing entry or falls through to Add. RemoveDatas decodes only the key and drops the entry
 * when its update-time check passes. Each accepted change raises a key-typed event followed by
 * onDataChanged. GetMyAllianceStoreDataList filters the whole table down to the player's current
 * alliance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class AllianceStoreDB
    {
        /// <summary>
        /// AllianceStoreDataKey is a struct without an Equals override, so two keys match when both
        /// allianceId and itemId are equal.
        /// </summary>
        Dictionary<AllianceStoreDataKey, AllianceStoreData> _datas = new Dictionary<AllianceStoreDataKey, AllianceStoreData>();

        #region Public Events

        // When data is changed, either create, update or remove.
        public event Action<AllianceStoreDataKey> onDataChanged;
        // When data is updated, update event is published. 
        public event Action<AllianceStoreDataKey> onDataUpdate;
        // When data is removed, remove event is published. 
        public event Action<AllianceStoreDataKey> onDataRemove;
        // When data is created, created event is published. 
        public event Action<AllianceStoreDataKey> onDataCreate;
        #endregion

        #region Public Methods
        /// <summary>
        /// Empties the table without raising any event.
        /// </summary>
        public void Clear()
        {
            _datas.Clear();
        }
        #endregion

        void Publish_OnDataChanged(AllianceStoreDataKey dataKey)
        {
            if (this.onDataChanged != null)
                this.onDataChanged(dataKey);
        }

        void Publish_OnDataCreate(AllianceStoreDataKey dataKey)
        {
            if (this.onDataCreate != null)
                this.onDataCreate(dataKey);

            Publish_OnDataChanged(dataKey);
        }

        void Publish_OnDataUpdate(AllianceStoreDataKey dataKey)
        {
            if (this.onDataUpdate != null)
                this.onDataUpdate(dataKey);

            Publish_OnDataChanged(dataKey);
        }

        void Publish_OnDataRemove(AllianceStoreDataKey dataKey)
        {
            if (this.onDataRemove != null)
                this.onDataRemove(dataKey);

            Publish_OnDataChanged(dataKey);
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

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                AllianceStoreDataKey dataKey;
                dataKey = new AllianceStoreDataKey();
                // Only alliance_id and item_id are read here; a removal record does not need a
                // quantity.
                dataKey.Decode(datas[i]);
                Remove(dataKey, updateTime);
            }
        }

        public AllianceStoreData Get(AllianceStoreDataKey dataKey)
        {
            if (_datas.ContainsKey(dataKey))
            {
                return _datas[dataKey];
            }
            return null;
        }

        /// <summary>
        /// Scans every entry into a new list, so changing the returned list does not change the
        /// table. E.g. with entries for alliances 3 and 8 and PlayerData.inst.allianceId 3, only
        /// alliance 3's items are returned.
        /// </summary>
        public List<AllianceStoreData> GetMyAllianceStoreDataList()
        {
            List<AllianceStoreData> temp = new List<AllianceStoreData>();
            foreach (KeyValuePair<AllianceStoreDataKey, AllianceStoreData> data in _datas)
            {
                AllianceStoreData asd = data.Value;
                if (asd.dataKey.allianceId == PlayerData.inst.allianceId)
                {
                    temp.Add(asd);
                }
            }
            return temp;
        }

        bool Add(object orgData, long updateTime)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            AllianceStoreData ud = new AllianceStoreData();
            if (ud.Decode(data, updateTime))
            {
                // The key is checked again here because Add takes it from the decoded object
                // rather than from Update's own key.
                if (ud.dataKey.IsValid && !_datas.ContainsKey(ud.dataKey))
                {
                    _datas.Add(ud.dataKey, ud);
                    Publish_OnDataCreate(ud.dataKey);
                    return true;
                }
            }
            return false;
        }

        bool Update(object orgData, long updateTime)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            AllianceStoreDataKey dataKey;
            dataKey = new AllianceStoreDataKey();
            dataKey.Decode(data);
            // A record that yields a zero alliance id or item id is dropped before any lookup, so
            // no entry is stored under a zero id through this path.
            if (!dataKey.IsValid)
                return false;

            if (_datas.ContainsKey(dataKey))
            {
                // The update event fires only when Decode reports a changed field.
                if (_datas[dataKey].Decode(data, updateTime))
                {
                    Publish_OnDataUpdate(dataKey);
                    return true;
                }
                return false;
            }
            return Add(orgData, updateTime);
        }

        bool Remove(AllianceStoreDataKey dataKey, long updateTime)
        {
            if (this._datas.ContainsKey(dataKey) && this._datas[dataKey].CheckUpdateTime(updateTime))
            {
                // Listeners are notified while the entry is still in the table, so Get(dataKey)
                // inside a remove or changed handler still returns the old data.
                Publish_OnDataRemove(dataKey);
                this._datas.Remove(dataKey);
                return true;
            }
            return false;
        }
    }

    public struct AllianceStoreDataKey
    {
        public const string ALLIANCE_ID = "alliance_id";
        public const string ITEM_ID = "item_id";

        public long allianceId;
        public int itemId;

        /// <summary>
        /// Fills the fields in place from alliance_id and item_id and returns true if either
        /// changed.
        /// </summary>
        public bool Decode(object data)
        {
            Hashtable rawData = data as Hashtable;
            bool isChange = false;
            isChange |= DatabaseTools.UpdateData(rawData, ALLIANCE_ID, ref allianceId);
            isChange |= DatabaseTools.UpdateData(rawData, ITEM_ID, ref itemId);

            return isChange;
        }

        /// <summary>
        /// True only when both ids are nonzero, e.g. alliance 12 with item 0 is invalid.
        /// </summary>
        public bool IsValid
        {
            get { return allianceId != 0 && itemId != 0; }
        }
    }

    public class AllianceStoreData : BaseData
    {
        public const string QUANTITY = "quantity";

        AllianceStoreDataKey _dataKey;
        int _quantity;


        public AllianceStoreDataKey dataKey
        {
            get { return _dataKey; }
        }

        public int quantity
        {
            get { return _quantity; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            // The update-time check runs first, so a record rejected by time is not read at all.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool isUpdated = false;
            // The key is decoded into this object's own field, and Add stores the entry under that
            // key.
            isUpdated |= this._dataKey.Decode(orgData);
            isUpdated |= DatabaseTools.UpdateData(data, QUANTITY, ref this._quantity);
            return isUpdated;
        }
    }



}
