/*
 * Base for decoded database rows. It holds the row's last accepted update time and offers check
 * helpers in Hashtable and ArrayList overloads, each of which forwards to DatabaseTools.
 * Subclasses call the static checks to unpack raw org data before copying fields. They use
 * CheckAndResetUpdateTime to stop their stored time from moving backwards.
 */
using System.Collections;

namespace DB
{
    public class BaseData
    {
        /// <summary>
        /// Line break and tab used to build the subclasses' ShowInfo text; each indent level adds
        /// one TAB_SPACE.
        /// </summary>
        protected const string NEW_LINE = "\n";
        protected const string TAB_SPACE = "\t";

        /// <summary>
        /// Time of the last accepted payload for this row.
        /// </summary>
        protected long _updateTime;

        public struct UpdateProcess
        {
            public long updateTime; //max modify time stamp
        }

        public void InitUpdateTimeProcess(long updateTime)
        {
        }
		
		/// <summary>
		/// Static, so collection classes can unpack org data before any row instance exists;
		/// WorldMapDB does this before it creates a WorldMapData.
		/// </summary>
		public static bool CheckAndParseOrgData(object orgData, out Hashtable inData){
			return DatabaseTools.CheckAndParseOrgData(orgData, out inData);
		}

		public static bool CheckAndParseOrgData(object orgData, out ArrayList inData)
        {
			return DatabaseTools.CheckAndParseOrgData(orgData, out inData);
        }

        public static bool CheckOrgDataAndModifyTime(object orgData, long modifyTime, out Hashtable inData)
        {
			return DatabaseTools.CheckOrgDataAndModifyTime(orgData, modifyTime, out inData);
        }

        public static bool CheckOrgDataAndModifyTime(object orgData, long modifyTime, out ArrayList inData)
        {
			return DatabaseTools.CheckOrgDataAndModifyTime(orgData, modifyTime, out inData);
        }

        public static bool CheckOrgDataAndUpdateTime(object orgData, long updateTime, out Hashtable inData)
        {
			return DatabaseTools.CheckOrgDataAndUpdateTime(orgData, updateTime, out inData);
        }

        public static bool CheckOrgDataAndUpdateTime(object orgData, long updateTime, out ArrayList inData)
        {
			return DatabaseTools.CheckOrgDataAndUpdateTime(orgData, updateTime, out inData);
        }

        public bool CheckModifyTime(Hashtable inData, long modifyTime)
        {
			return DatabaseTools.CheckModifyTime(inData, modifyTime);
        }

        public bool CheckModifyTime(ArrayList inData, long modifyTime)
        {
            return DatabaseTools.CheckModifyTime(inData, modifyTime);
        }

        public bool CheckUpdateTime(Hashtable inData, long updateTime)
        {
            return DatabaseTools.CheckUpdateTime(inData, updateTime);
        }

        public bool CheckUpdateTime(ArrayList inData, long updateTime)
        {
            return DatabaseTools.CheckUpdateTime(inData, updateTime);
        }

        public bool CheckUpdateTime(long updateTime)
        {
            // Passes null as the data, so only the time itself reaches DatabaseTools.
            return DatabaseTools.CheckUpdateTime(null, updateTime);
        }

        /// <summary>
        /// Accepts a time that CheckUpdateTime accepts and that is not older than the row's stored
        /// one, and stores it as the row's time.
        /// </summary>
        public bool CheckAndResetUpdateTime(long updateTime)
        {
            // Equal times pass: with a stored 100, a call with 100 is accepted and 99 is rejected.
            // The cheap comparison runs first, so DatabaseTools is not consulted for older times.
            if (updateTime < _updateTime || !CheckUpdateTime(updateTime))
                return false;
            _updateTime = updateTime;
            return true;
        }
    }
}
