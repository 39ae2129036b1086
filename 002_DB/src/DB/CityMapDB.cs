/*
 * Stores city map records under a composite CityMapKey of uid, city id and building id, and syncs
 * them with server payloads while raising events. Add, Update and RemoveDatas derive the key from
 * the same raw payload each record is decoded from, using one shared scratch key. Update falls
 * back to Add for unknown keys, and Remove is gated on the stored record's update time. The
 * created, updated and remove publishers each also raise onDataChanged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class CityMapDB
    {
        /// <summary>
        /// Declared as events, so only this class can raise them, through the Publish_ methods.
        /// </summary>
        public event Action<CityMapData> onDataChanged;
        public event Action<CityMapData> onDataCreated;
        public event Action<CityMapData> onDataUpdated;
        public event Action<CityMapData> onDataRemove;
        public event Action onDataRemoved;

        /// <summary>
        /// Scratch key overwritten by CheckKeyFromData and Get(uid, cityId, buildingId) on every
        /// call. CityMapKey is a struct, so the copies returned or stored as dictionary keys don't
        /// change when it is reused.
        /// </summary>
        CityMapKey _checkKey;

        Dictionary<CityMapKey, CityMapData> _datas = new Dictionary<CityMapKey, CityMapData>();

        public CityMapDB() { }

        public Dictionary<CityMapKey, CityMapData>.ValueCollection.Enumerator cityMapDataEnumerator
        {
            get { return _datas.Values.GetEnumerator(); }
        }

        public void Publish_onDataChanged(CityMapData cityMapData)
        {
            if (onDataChanged != null)
            {
                onDataChanged(cityMapData);
            }
        }

        public void Publish_onDataCreated(CityMapData cityMapData)
        {
            if (onDataCreated != null)
            {
                onDataCreated(cityMapData);
            }
            Publish_onDataChanged(cityMapData);
        }

        public void Publish_onDataUpdated(CityMapData cityMapData)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(cityMapData);
            }
            Publish_onDataChanged(cityMapData);
        }

        public void Publish_onDataRemove(CityMapData cityMapData)
        {
            if (onDataRemove != null)
            {
                onDataRemove(cityMapData);
            }
            Publish_onDataChanged(cityMapData);
        }

        public void Publish_onDataRemoved()
        {
            if (onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        #region Operations
        /// <summary>
        /// The key is read before Decode. The record is stored only if Decode reports true, the key
        /// has all three parts set, and no record exists under that key yet.
        /// </summary>
        public bool Add(object orgData, long updateTime)
        {
            CityMapData cityMapData = new CityMapData();

            CityMapKey key = CheckKeyFromData(orgData);
            if (cityMapData.Decode(orgData, updateTime)
                && !key.isInvalid
                && !_datas.ContainsKey(key))
            {
                _datas.Add(key, cityMapData);

                Publish_onDataCreated(cityMapData);

                return true;
            }

            return false;
        }

        /// <summary>
        /// A payload without a full key is rejected. An existing record is decoded in place and
        /// fires updated only when Decode reports a change; otherwise the payload goes to Add.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
           CityMapKey key = CheckKeyFromData(orgData);
            if(key.isInvalid)
            {
                return false;
            }

           CityMapData cityMapData = Get(key);
            if (cityMapData != null)
            {
                if (cityMapData.Decode(orgData, updateTime))
                {
                    Publish_onDataUpdated(cityMapData);
                    return true;
                }

                return false;
            }
            else
            {
                return Add(orgData, updateTime);
            }
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                Update(datas[i], updateTime);
            }
        }

        /// <summary>
        /// Scans every record and returns a new list each call, which is empty when nothing
        /// matches.
        /// </summary>
        public List<CityMapData> GetByUid_CityId(long uid, long cityId)
        {
            List<CityMapData> list = new List<CityMapData>();

            foreach (KeyValuePair<CityMapKey, CityMapData> pair in _datas)
            {
                if (pair.Key.uid == uid && pair.Key.cityId == cityId)
                {
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Fills the shared scratch key and looks it up, so no key is allocated per call.
        /// </summary>
        public CityMapData Get(long uid, long cityId, long buildingId)
        {
            _checkKey.uid = uid;
            _checkKey.cityId = cityId;
            _checkKey.buildingId = buildingId;
            return Get(_checkKey);
        }

        public CityMapData Get(CityMapKey key)
        {
            if (_datas.ContainsKey(key))
            {
                return _datas[key];
            }
            return null;
        }

        /// <summary>
        /// onDataRemove and onDataChanged get the record before it leaves the dictionary.
        /// onDataRemoved fires after deletion.
        /// </summary>
        public bool Remove(CityMapKey key, long updateTime)
        {
            if (_datas.ContainsKey(key) && _datas[key].CheckUpdateTime(updateTime))
            {
                Publish_onDataRemove(_datas[key]);

                _datas.Remove(key);

                Publish_onDataRemoved();

                return true;
            }

            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                Remove(CheckKeyFromData(datas[i]), updateTime);
            }
        }

        /// <summary>
        /// Decode clears the key first, so fields missing from this payload become invalid defaults
        /// instead of values left over from the previous call.
        /// </summary>
        private CityMapKey CheckKeyFromData(object orgData)
        {
            _checkKey.Decode(orgData);
            return _checkKey;
        }

        #endregion

        #region Debug
        public void ShowInfo()
        {
            string str = "<color=blue>City Map Database Info </color>\n";
            str += "City Map count : " + _datas.Count + "\n";
            foreach (CityMapKey cq in _datas.Keys)
            {
                str += "  City Map : " + cq.ShowInfo() + "\n";
            }

            foreach (CityMapKey cq in _datas.Keys)
            {
            }
        }

        #endregion
    }
}
