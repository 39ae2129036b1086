/*
 * Caches dragon records by uid and raises events as they change. UpdateDatas sends each hashtable
 * to Update, which decodes into the cached record or falls back to Add for an unseen uid.
 * RemoveDatas treats each element as a bare uid. Create and update raise their own event and then
 * onDataChanged. Remove drops the entry first and then raises onDataChanged followed by
 * onDataRemove.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class DragonDB
    {
        private Dictionary<long, DragonData> datas = new Dictionary<long, DragonData>();
        /// <summary>
        /// Returns the same dictionary instance the DB mutates, so callers see later changes and
        /// can alter the cache directly.
        /// </summary>
        public Dictionary<long, DragonData> Datas
        {
            get
            {
                return datas;
            }
        }
        public event Action<long> onDataChanged;
        public event Action<long> onDataUpdate;
        public event Action<long> onDataRemove;
        public event Action<long> onDataCreate;

        private void Publish_OnDataChanged(long generalID)
        {
            if (onDataChanged != null)
            {
                onDataChanged(generalID);
            }
        }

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
        /// The order is the reverse of create and update: onDataChanged runs before onDataRemove.
        /// </summary>
        private void Publish_OnDataRemove(long generalID)
        {
            Publish_OnDataChanged(generalID);
            if (onDataRemove != null)
            {
                onDataRemove(generalID);
            }
        }

        private bool Add(object orgData, long updateTime)
        {
            if (orgData == null) return false;

            Hashtable ht = orgData as Hashtable;

            if (ht == null) return false;

            DragonData itemInfo = new DragonData();

            if (itemInfo.Decode(ht, updateTime))
            {
                // A uid that is already present returns false with no event, even though the new
                // object decoded successfully.
                if (!datas.ContainsKey(itemInfo.Uid))
                {
                    datas.Add(itemInfo.Uid, itemInfo);
                    Publish_OnDataCreate(itemInfo.Uid);
                    return true;
                }
            }

            return false;
        }

        private bool Update(object orgData, long updateTime)
        {
            if (orgData == null) return false;

            Hashtable ht = orgData as Hashtable;

            if (ht == null) return false;

            // Throws when uid is missing or not numeric. With no catch here, the exception leaves
            // UpdateDatas and skips the rest of the batch.
            long ItemID = System.Int64.Parse(ht[DragonData.Params.UID].ToString());

            // If the uid is cached but Decode returns false, control reaches Add, which sees the
            // uid already present and returns false. The net result is false with no event.
            if (datas.ContainsKey(ItemID) && datas[ItemID].Decode(orgData, updateTime))
            {
                Publish_OnDataUpdate(ItemID);
                return true;
            }

            return Add(orgData, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                Update(dataLst[i], updateTime);
            }
        }

        public DragonData Get(long id)
        {
            if (datas.ContainsKey(id))
            {
                return datas[id];
            }
            return null;
        }

        /// <summary>
        /// Drops the entry and raises the remove event.
        /// </summary>
        private bool Remove(long id, long updateTime)
        {
            if (datas.ContainsKey(id))
            {
                if (datas[id].CheckUpdateTime(updateTime))
                {
                    // The entry is gone before the events fire, so a handler calling Get receives
                    // null.
                    datas.Remove(id);
                    Publish_OnDataRemove(id);
                    return true;
                }
            }

            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                // Elements here are bare uid values parsed with Int64.Parse, unlike the hashtables
                // that UpdateDatas expects.
                Remove(System.Int64.Parse(dataLst[i].ToString()), updateTime);
            }
        }
    }
}
