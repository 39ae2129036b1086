/*
 * Stores the current player's named stats, keyed by stats name and decoded into StatsData from
 * server Hashtables. UpdateDatas sends each ArrayList row to Update, which needs a non-empty name
 * and the player's uid and then decodes into the stored entry or goes through Add. Create and
 * update raise their own event followed by onDataChanged. Removal by name only deletes the entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace DB
{
    public class StatsDB
    {
        public const string LUA_TABLE_NAME = "Stats";
        public Action<string> onDataChanged;
        public Action<string> onDataCreated;
        public Action<string> onDataUpdated;
        public Action<string> onDataRemove;
        /// <summary>
        /// Takes no argument, unlike the other events.
        /// </summary>
        public Action onDataRemoved;

        Dictionary<string, StatsData> _datas = new Dictionary<string, StatsData>();

        public void Publish_onDataChanged(string statsName)
        {
            if (onDataChanged != null)
            {
                onDataChanged(statsName);
            }
        }

        public void Publish_onDataCreated(string statsName)
        {
            if (onDataCreated != null)
            {
                onDataCreated(statsName);
            }
            Publish_onDataChanged(statsName);
        }

        public void Publish_onDataUpdated(string statsName)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(statsName);
            }
            Publish_onDataChanged(statsName);
        }

        public void Publish_onDataRemove(string statsName)
        {
            if (onDataRemove != null)
            {
                onDataRemove(statsName);
            }
            Publish_onDataChanged(statsName);
        }

        public void Publish_onDataRemoved()
        {
            if (onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        /// <summary>
        /// Decodes a fresh StatsData and keeps it only when its name is non-empty and not yet
        /// stored; Add does no uid check itself.
        /// </summary>
        public bool Add(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            StatsData newData = new StatsData();
            if (newData.Decode(_orgData, updateTime)
                && !string.IsNullOrEmpty(newData.statsName) && !_datas.ContainsKey(newData.statsName))
            {
                _datas.Add(newData.statsName, newData);
                Publish_onDataCreated(newData.statsName);
                return true;
            }

            return false;
        }
        public bool Update(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            // Name and uid are read through StatsData helpers before any decode, so rows of other
            // players never reach Decode.
            string statsName = StatsData.GetStatasName(_orgData);
            if (string.IsNullOrEmpty(statsName))
            {
                return false;
            }
            if (StatsData.GetStatsUid(orgData) != PlayerData.inst.uid)
            {
                return false;
            }

            if (_datas.ContainsKey(statsName))
            {
                if (_datas[statsName].Decode(_orgData, updateTime))
                {
                    Publish_onDataUpdated(statsName);
                    return true;
                }
                return false;
            }
            // Unknown names fall through to Add, which decodes the row again into a new object.
            return Add(orgData, updateTime);
        }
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

        public StatsData Get(string key)
        {
            if (_datas.ContainsKey(key))
            {
                return _datas[key];
            }
            return null;
        }

        /// <summary>
        /// Deletes only when CheckUpdateTime on the stored entry accepts updateTime; none of the
        /// Publish methods run here.
        /// </summary>
        public bool Remove(string statsName, long updateTime = 0)
        {
            if (_datas.ContainsKey(statsName) && _datas[statsName].CheckUpdateTime(updateTime))
            {
                _datas.Remove(statsName);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime = 0)
        {
            ArrayList specialitiesArray = orgDatas as ArrayList;
            if (specialitiesArray == null)
            {
                return;
            }
            for (int i = 0, imax = specialitiesArray.Count; i < imax; i++)
            {
                Hashtable item = specialitiesArray[i] as Hashtable;
                // Removal rows are matched by their "name" field, with no uid filter here.
                Remove(item["name"].ToString(), updateTime);
            }
        }

        public void ShowInfo()
        {
        }
    }
}
