/*
 * Decodes one research record, its id and its job id, from a server hashtable, and pulls the id
 * out of a raw payload for the research database's lookups.
 */
using UnityEngine;
using System.Collections;

namespace DB
{
    public class ResearchData : BaseData
    {
        public const int INVALID_ID = 0;

        public struct Params
        {
            public const string KEY = "research";
            public const string RESEARCH_ID = "research_id";
            public const string RESEARCH_JOB_ID = "job_id";
        }

        private int _researchId;
        private long _jobId;

        public ResearchData()
        {


        }

        public int researchId { get { return _researchId; } }
        public long jobId { get { return _jobId; } }

        /// <summary>
        /// Returns false when the base check rejects the payload or its update time; otherwise true
        /// if either field update reported true.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
                return false;

            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.RESEARCH_ID, ref _researchId);
            ret |= DatabaseTools.UpdateData(data, Params.RESEARCH_JOB_ID, ref _jobId);

            return ret;
        }

        /// <summary>
        /// Returns INVALID_ID, 0, when the payload does not parse as a hashtable; the database
        /// treats 0 as no record.
        /// </summary>
        public static int GetResearchId(object orgData)
        {
            Hashtable data;
            if (CheckAndParseOrgData(orgData, out data))
                return int.Parse(data[Params.RESEARCH_ID].ToString());
            return INVALID_ID;
        }

        /// <summary>
        /// Indents one tab per level, so tableCount 2 prefixes two tabs.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string str = string.Empty;
            for (int i = 0; i < tableCount; i++)
            {
                str += "\t";
            }

            return str + "Research Id: " + _researchId + ":" + _jobId + "\n";
        }

    }
}
