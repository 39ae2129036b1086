/*
 * Keeps decoded world-map rows keyed by kingdom id and raises id events when rows are created or
 * updated. Raw org data enters through Update or UpdateDatas. Update decodes into an existing row
 * in place, or falls back to Add, which builds a new WorldMapData and stores it only if decoding
 * succeeds and its id is nonzero and unused. Removal goes through Remove or RemoveDatas and is
 * gated by the row's own update-time check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class WorldMapDB
    {
        /// <summary>
        /// Keyed by long while WorldMapData.kingdomId is int; ids widen on insert, and Get's int
        /// key widens on lookup.
        /// </summary>
        Dictionary<long, WorldMapData> _datas = new Dictionary<long, WorldMapData>();

        public Action<long> onDataChanged;
        public Action<long> onDataCreated;
        public Action<long> onDataUpdated;
        public Action<long> onDataRemove;
        public Action onDataRemoved;

        /// <summary>
        /// Created, updated and remove each call this after their own event, so onDataChanged
        /// subscribers hear all three kinds; Publish_onDataRemoved does not chain here.
        /// </summary>
        public void Publish_onDataChanged(long itemId)
        {
            if(onDataChanged != null)
            {
                onDataChanged(itemId);
            }
        }

        public void Publish_onDataCreated(long itemId)
        {
            if(onDataCreated != null)
            {
                onDataCreated(itemId);
            }

            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataUpdated(long itemId)
        {
            if(onDataUpdated != null)
            {
                onDataUpdated(itemId);
            }

            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataRemove(long itemId)
        {
            if(onDataRemove != null)
            {
                onDataRemove(itemId);
            }

            Publish_onDataChanged(itemId);
        }

        public void Publish_onDataRemoved()
        {
            if(onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        public bool Add(object orgData, long updateTime)
        {
            Hashtable inData;
            if(!BaseData.CheckAndParseOrgData(orgData, out inData))
            {
                return false;
            }

            var data = new WorldMapData();
            // The row is decoded before the duplicate check, so data for an id that is already
            // held is parsed and then discarded, and the method returns false.
            if(data.Decode(inData, updateTime) && data.kingdomId != 0 && !_datas.ContainsKey(data.kingdomId))
            {
                _datas.Add(data.kingdomId, data);
                Publish_onDataCreated(data.kingdomId);
                return true;
            }

            return false;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable inData;
            if(!BaseData.CheckAndParseOrgData(orgData, out inData))
            {
                return false;
            }

            // The id is read from the raw table first to choose between updating in place and
            // adding; 0 (INVALID_ID) is rejected.
            var kindomid = WorldMapData.GetKingdomId(inData);
            if(kindomid == 0)
            {
                return false;
            }

            if(_datas.ContainsKey(kindomid))
            {
                if(_datas[kindomid].Decode(inData, updateTime))
                {
                    Publish_onDataUpdated(kindomid);
                    return true;
                }

                return false;
            }

            // Add parses orgData again itself; it does not reuse inData.
            return Add(orgData, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList inDatas;
            if(!BaseData.CheckAndParseOrgData(orgDatas, out inDatas))
            {
                return;
            }

            // Each element is handled on its own; a false result from one does not stop the rest.
            for(int i = 0, imax = inDatas.Count; i < imax; i++)
            {
                Update(inDatas[i], updateTime);
            }
        }

        public WorldMapData Get(int key) {
            if (_datas.ContainsKey(key)) {
                return _datas[key];
            }
            return null;
        }


        public bool Remove(long itemId, long updateTime)
        {
            // Removal needs both a held row and that row's CheckUpdateTime accepting the time.
            if(_datas.ContainsKey(itemId) && _datas[itemId].CheckUpdateTime(updateTime))
            {
                _datas.Remove(itemId);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList inDatas = orgDatas as ArrayList;
            if(inDatas == null)
            {
                return;
            }

            for(int i = 0, imax = inDatas.Count; i < imax; i++)
            {
                // An element that cannot be parsed gives id 0, which Add never stores, so it
                // removes nothing.
                Remove(WorldMapData.GetKingdomId(inDatas[i]), updateTime);
            }
        }

        public void ShowInfo()
        {
            var valuseEnum = _datas.Values.GetEnumerator();
            while(valuseEnum.MoveNext())
            {
            }
        }
    }
}
