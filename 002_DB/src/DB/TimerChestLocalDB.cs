/*
 * Tracks the current player's timer chest time from rows that may belong to other players, keeping
 * only the row whose uid matches the player.
 */
using UnityEngine;
using System.Collections;

namespace DB
{
    public class TimerChestLocalDB
    {
        public const string KEY = "user_timer_chest";
        public const string UID_KEY = "uid";
        public const string UPDATE_TIME_KEY = "active_time";

        private long _updateTime;
        private int _chestUpdateTime;

        public TimerChestLocalDB()
        {
        }

        public int chestUpdateTime
        {
            get
            {
                return _chestUpdateTime;
            }
        }

        /// <summary>
        /// The update time must strictly increase. It is stored only for the current player's row,
        /// so other players' rows in the same batch do not use it up.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            // An equal time is rejected: after a row at time 500 is stored, another row at 500,
            // even for the same player, returns false.
            if (_updateTime >= updateTime)
                return false;

            Hashtable data;
            if (DatabaseTools.CheckAndParseOrgData(orgData, out data) && CheckUid(data))
            {
                _updateTime = updateTime;
                return DatabaseTools.UpdateData(data, UPDATE_TIME_KEY, ref _chestUpdateTime);
            }
            return false;
        }

        /// <summary>
        /// All rows share one update time, so only the first matching row of a batch is applied.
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

        /// <summary>
        /// A row without a uid counts as another player's.
        /// </summary>
        private bool CheckUid(Hashtable data)
        {
            if (data.Contains(UID_KEY))
            {
                return long.Parse(data[UID_KEY].ToString()) == PlayerData.inst.uid;
            }
            return false;
        }

    }
}
