/*
 * Keeps the client's timed quests keyed by quest id and publishes changes through delegates.
 * Update sends a payload to the stored quest's Decode or to Add for an unknown id. Batch updates
 * and batch removals each end with a single onDataSetChanged, so a listener can refresh a whole
 * list once per batch. Single-quest notices go through onDataCreated or onDataUpdated, each
 * followed by onDataChanged. CreateFakeData inserts quests built locally, outside decode and
 * events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DB
{
    public class TimerQuestLocalDB
    {
        public Action<long> onDataChanged;
        public Action<long> onDataCreated;
        public Action<long> onDataUpdated;
        public Action<long> onDataRemove;
        public Action onDataRemoved;

        public Action onDataSetChanged;

        private Dictionary<long, TimerQuestData> _datas = new Dictionary<long, TimerQuestData>();

        public TimerQuestLocalDB()
        {

        }

        /// <summary>
        /// Enumerates the live dictionary; adding or removing quests while it is in use makes its
        /// next MoveNext throw.
        /// </summary>
        public Dictionary<long, TimerQuestData>.ValueCollection.Enumerator values
        {
            get
            {
                return _datas.Values.GetEnumerator();
            }
        }

        public TimerQuestData Get(long questId)
        {
            if (_datas.ContainsKey(questId))
                return _datas[questId];
            return null;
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

        public void Publish_onDataSetChanged()
        {
            if (onDataSetChanged != null)
            {
                onDataSetChanged();
            }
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

        public bool Add(object orgData, long updateTime)
        {
            if (orgData == null) return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return false;
            }

            TimerQuestData newData = new TimerQuestData();
            // Kept only when decode returns true, the id is nonzero and not stored yet; a repeated
            // id returns false without replacing.
            if (newData.Decode(data, updateTime) && newData.questId != 0 && !_datas.ContainsKey(newData.questId))
            {
                _datas.Add(newData.questId, newData);
                Publish_onDataCreated(newData.questId);
                return true;
            }
            return false;

        }

        public bool Update(object orgData, long updateTime)
        {
            if (orgData == null) return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return false;
            }

            // A payload without a quest id yields 0 and is rejected before any lookup.
            int questId = TimerQuestData.GetQuestId(data);
            if (questId == 0)
                return false;
            if (_datas.ContainsKey(questId))
            {
                if (_datas[questId].Decode(data, updateTime))
                {
                    Publish_onDataUpdated(questId);
                    return true;
                }

                return false;
            }
            else
                return Add(orgData, updateTime);
        }

        /// <summary>
        /// Runs Update on each element with the shared time, then fires onDataSetChanged once even
        /// if nothing changed.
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
            Publish_onDataSetChanged();
        }

        /// <summary>
        /// The key is looked up in the quest map and removed when that quest's time check accepts
        /// the new time. No event fires here; RemoveDatas publishes onDataRemoved and
        /// onDataSetChanged once after its loop.
        /// </summary>
        public bool Remove(long contactUid, long updateTime)
        {
            if (_datas.ContainsKey(contactUid) && _datas[contactUid].CheckUpdateTime(updateTime))
            {
                _datas.Remove(contactUid);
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
                Remove(TimerQuestData.GetQuestId(array[i]), updateTime);
            }
            Publish_onDataRemoved();
            Publish_onDataSetChanged();
        }

        /// <summary>
        /// Returns a new list of the stored quest ids in ascending order.
        /// </summary>
        public List<long> GetTotalQuests()
        {
            List<long> retList = new List<long>();
            var emu = _datas.GetEnumerator();
            while (emu.MoveNext())
            {
                var key = emu.Current.Key;
                retList.Add(key);
            }
            retList.Sort();
            return retList;
        }

        /// <summary>
        /// Counts STATUS_COMPLETED only; collected quests are not counted.
        /// </summary>
        public int GetCompleteCount()
        {
            int count = 0;
            var emu = _datas.GetEnumerator();
            while (emu.MoveNext())
            {
                if (emu.Current.Value.status == TimerQuestData.QuestStatus.STATUS_COMPLETED)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Adds a locally built quest with the given status and fires no event; if the id is
        /// already stored, the existing quest is kept.
        /// </summary>
        public void CreateFakeData(int questId, TimerQuestData.QuestStatus status = TimerQuestData.QuestStatus.STATUS_ACTIVE)
        {
            TimerQuestData data = new TimerQuestData();
            data.questId = questId;
            data.jobId = -1; // dirty hack to let jobId not equals 0.
            data.status = status;
            if (!_datas.ContainsKey(questId))
            {
                _datas.Add(questId, data);
            }
        }

        public void ShowInfo()
        {

        }
    }
}
