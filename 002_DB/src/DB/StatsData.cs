/*
 * Holds one decoded user stat (name, count and modify time). Static readers pull the name or the
 * uid straight out of raw org data without building a row.
 */
using System.Collections;

namespace DB {
    public class StatsData : BaseData {
        public struct Params {
            public const string KEY = "user_stats";
            public const string STATS_UID = "uid";
            public const string STATS_STATS = "name";
            public const string STATS_COUNT = "value";
            public const string STATS_MTIME = "mtime";
        }

        private string _statsName;
        private long _count;
        private long _mtime;

        public StatsData() {
        }


        public string statsName { get { return _statsName; } }
        public long count { get { return _count; } }
        public long mtime { get { return _mtime; } }

        public bool Decode(object orgData, long updateTime) {
            Hashtable inData;
            if(!CheckOrgDataAndUpdateTime(orgData, updateTime, out inData)) {
                return false;
            }

            // Uses |= rather than || so all three fields are copied even after one call returns
            // true; the result is true if any UpdateData call returned true.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(inData, Params.STATS_STATS, ref _statsName);
            ret |= DatabaseTools.UpdateData(inData, Params.STATS_COUNT, ref _count);
            ret |= DatabaseTools.UpdateData(inData, Params.STATS_MTIME, ref _mtime);

            return ret;
        }

        /// <summary>
        /// Reads the value under STATS_STATS ("name"). Returns null when the org data cannot be
        /// parsed or the key has no value.
        /// </summary>
        public static string GetStatasName(object orgData) {
            Hashtable inData;
            if(!CheckAndParseOrgData(orgData, out inData)) {
                return null;
            }

            var value = inData[Params.STATS_STATS];
            return value == null ? null : value.ToString();
        }

        public static long GetStatsUid(object orgData) {
            Hashtable inData;
            if(!CheckAndParseOrgData(orgData, out inData)) {
                return 0L;
            }

            var value = inData[Params.STATS_UID];
            // Zero stands for a missing uid or unparsable org data; a present value goes through
            // long.Parse, which throws on non-numeric text.
            return value == null ? 0L : long.Parse(value.ToString());
        }

        /// <summary>
        /// With tableCount 2 the line reads: two tabs, then "Stats : ", the name, a colon and the
        /// count, ending in a newline.
        /// </summary>
        public string ShowInfo(int tableCount) {
            string tableDot = string.Empty;
            for(int i = 0; i < tableCount; ++i) {
                tableDot += TAB_SPACE;
            }

            var str = tableDot + "Stats : " + statsName + ":" + count + NEW_LINE;
            return str;
        }
    }
}
