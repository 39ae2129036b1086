/*
 * Keeps the client's research records keyed by research id and announces changes through
 * delegates. Update sends a payload to the stored record's Decode, or to Add when the id is
 * unknown. Remove drops a record only when that record's update-time check accepts the new time.
 * Each created, updated or removed notice is followed by onDataChanged with the same id, so one
 * listener there sees all three.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DB
{
    public class ResearchDB
    {
        public Action<long> onDataChanged;
        public Action<long> onDataCreated;
        public Action<long> onDataUpdated;
        public Action<long> onDataRemove;
        public Action onDataRemoved;

        private Dictionary<long, ResearchData> _datas = new Dictionary<long, ResearchData>();

        public ResearchDB()
        {

        }

        public void Publish_onDataChanged(long itemId)
        {
            if (onDataChanged != null)
            {
                onDataChanged(itemId);
            }
        }

        public void Publish_onDataCreated(long itemId)
        {
            if (onDataCreated != null)
            {
                onDataCreated(itemId);
            }

            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataUpdated(long itemId)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(itemId);
            }

            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataRemove(long itemId)
        {
            if (onDataRemove != null)
            {
                onDataRemove(itemId);
            }
            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataRemoved()
        {
            if (onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        /// <summary>
        /// Accepted only when decode returns true, the id is nonzero and not stored yet; a repeated
        /// id returns false and leaves the existing record untouched.
        /// </summary>
        public bool Add(object orgData, long updateTime)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;

            ResearchData newData = new ResearchData();
            if (newData.Decode(data, updateTime) && newData.researchId != 0 && !_datas.ContainsKey(newData.researchId))
            {
                _datas.Add(newData.researchId, newData);
                Publish_onDataCreated(newData.researchId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A stored record fires onDataUpdated only when its decode returns true, so a stale or
        /// unchanged payload returns false with no event.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;

            int researchId = ResearchData.GetResearchId(data);
            if (researchId == 0)
                return false;
            if (_datas.ContainsKey(researchId))
            {
                if (_datas[researchId].Decode(data, updateTime))
                {
                    Publish_onDataUpdated(researchId);
                    return true;
                }

                return false;
            }

            return Add(orgData, updateTime);
        }

        /// <summary>
        /// Every element gets the same update time; each record checks times on its own, so one
        /// batch can update many records.
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList array = orgDatas as ArrayList;
            if (array == null)
                return;

            for (int i = 0, count = array.Count; i < count; i++)
            {
                Update(array[i], updateTime);
            }
        }

        public ResearchData Get(int key)
        {
            if (_datas.ContainsKey(key))
                return _datas[key];
            return null;
        }

        /// <summary>
        /// The stored record's CheckUpdateTime decides, so a removal that is not newer than its
        /// last accepted update is ignored.
        /// </summary>
        public bool Remove(int researchId, long updateTime)
        {
            if (_datas.ContainsKey(researchId) && _datas[researchId].CheckUpdateTime(updateTime))
            {
                _datas.Remove(researchId);
                Publish_onDataRemove(researchId);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList array = orgDatas as ArrayList;
            if (array == null)
                return;

            for (int i = 0, count = array.Count; i < count; i++)
            {
                Remove(ResearchData.GetResearchId(array[i]), updateTime);
            }

        }

        /// <summary>
        /// Returns the live dictionary; changes made through it fire none of the events.
        /// </summary>
        public Dictionary<long, ResearchData> Datas { get { return _datas; } }

        public void ShowInfo()
        {
            if (_datas != null && _datas.Count > 0)
            {
                foreach (ResearchData data in _datas.Values)
                {
                }
            }
        }

    }
}
