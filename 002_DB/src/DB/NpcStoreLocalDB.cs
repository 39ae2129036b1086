/*
 * Holds the current player's NPC store state: last sync time, buy count and a list of goods ids
 * indexed by slot. UpdateDatas accepts a batch only when its update time is newer than the last
 * accepted one, then passes each row to Update. Update parses the row, skips another player's row
 * and writes the goods map into the slot list. The slot count is read from the game config each
 * time MAX_SLOT_COUNT is accessed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace DB
{
    public class NpcStoreLocalDB
    {
        private List<int> _goods;
        private long _syncTime;
        private int _buyTimes;
        /// <summary>
        /// Set only by UpdateDatas; Update does not use its inUpdateTime argument.
        /// </summary>
        public long updateTime { get; private set; }
        public int MAX_SLOT_COUNT
        {
            get
            {
                return (int)ConfigManager.inst.DB_GameConfig.GetData("npc_store_slot_number").Value;
            }
        }
        public long syncTime
        {
            get { return _syncTime; }
        }

        public int buyTimes
        {
            get { return _buyTimes; }
        }

        public bool Update(object orgData, long inUpdateTime = 0)
        {
            Hashtable orgHash;

            if (!DatabaseTools.CheckAndParseOrgData(orgData, out orgHash))
            {
                return false;
            }

            if (orgHash.Contains("uid") && long.Parse(orgHash["uid"].ToString()) != PlayerData.inst.uid)
            {
                return false;
            }

            bool result = false;
            result |= DatabaseTools.UpdateData(orgHash, Param.LAST_SYNC_TIME, ref _syncTime);
            result |= DatabaseTools.UpdateData(orgHash, Param.BUY_TIMES, ref _buyTimes);

            // The list is rebuilt as MAX_SLOT_COUNT zeros only when it is missing or shorter than
            // the configured count, so slots not named in a later goods map keep their earlier
            // values.
            if (_goods == null || _goods.Count < MAX_SLOT_COUNT)
            {
                _goods = new List<int>(MAX_SLOT_COUNT);
                for (int i = 0; i < MAX_SLOT_COUNT; i++)
                {
                    _goods.Add(0);
                }
            }

            Hashtable orgGood;
            if (DatabaseTools.CheckAndParseOrgData(orgHash[Param.GOODS], out orgGood))
            {
                foreach (var i in orgGood.Keys)
                {
                    // Goods keys are 1-based slot numbers: key "1" writes index 0 and key "3"
                    // writes index 2.
                    var key = int.Parse(i.ToString()) - 1;
                    _goods[key] = int.Parse(orgGood[i].ToString());
                }

                result = true;
            }

            return result;
        }

        public void UpdateDatas(object orgDatas, long inUpdateTime = 0)
        {

            // Equal times are rejected too, so a repeated batch with the same time is ignored.
            // updateTime is stored before the ArrayList check.
            if (inUpdateTime <= updateTime)
                return;

            updateTime = inUpdateTime;

            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas == null)
            {
                return;
            }
            for (int i = 0, imax = _orgDatas.Count; i < imax; i++)
            {
                Update(_orgDatas[i], inUpdateTime);
            }
        }

        public List<int> GetGoods()
        {
            return _goods;
        }

        public struct Param
        {
            public const string KEY = "user_npc_store";
            public const string UID = "uid";
            public const string LAST_SYNC_TIME = "last_sync_time";
            public const string GOODS = "goods";
            public const string BUY_TIMES = "buy_times";
        }
    }
}
