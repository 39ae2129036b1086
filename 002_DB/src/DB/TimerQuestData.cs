/*
 * Holds one timed quest decoded from the server: its ids, type, status and job, plus reward and
 * presentation objects built on first use. Decode compares the incoming status with the stored
 * one, so a quest moving from active to completed notifies the quest manager before the new status
 * is saved. Setters on questId, status and jobId let a quest be built locally without a payload.
 */
using UnityEngine;
using System.Collections;

namespace DB
{
    public class TimerQuestData : BaseData
    {
        public enum QuestType
        {
            TYPE_EMPIRE = 1,        // quests that have the end game goals, are very difficult.
            TYPE_DAILY = 2,         // quests that can be completed in a single day.
            TYPE_DAILY_CHEST = 3,
            TYPE_ALLIANCE = 4,      // quests that can only be accomplished by the entire alliance.
            TYPE_ALLIANCE_CHEST = 5,
            TYPE_SPECIAL = 6,       // quests that are given during promotions.
        }

        public enum QuestStatus
        {
            STATUS_INACTIVE = 1,    // when quest are not visible to the player, for instance, disabled by opening a different quest first.
            STATUS_ACTIVE = 2,      // when the quest is unlocked, but not yet completed.
            STATUS_COMPLETED = 3,   // when the quest is completed, reward yet has not been collected.
            STATUS_COLLECTED = 4    // when the quest has been completed and the reward has been collected as well.
        }

        public struct Params
        {
            public const string KEY = "timer_quest";

            public const string TIMER_QUEST_QUEST_ID = "quest_id";
            public const string TIMER_QUEST_INTERNAL_ID = "internal_id";
            public const string TIMER_QUEST_TYPE = "type";
            public const string TIMER_QUEST_STATUS = "status";
            public const string TIMER_QUEST_JOB_ID = "job_id";

            public const string UID = "uid";
        }

        public const int INVALID_ID = 0;

        private long _questId;
        private int _internalId;
        private QuestRewardAgent _agent;
        private BasePresent _present;
        /// <summary>
        /// Raw server ints; the type and status properties cast them without a range check.
        /// </summary>
        private int _type;
        private int _status;
        private int _randomRewardId;
        private long _jobId;

        public TimerQuestData()
        {
        }

        public long questId
        {
            get
            {
                return _questId;
            }

            set
            {
                _questId = value;
            }
        }
        public int internalId
        {
            get
            {
                return _internalId;
            }
        }
        public QuestType type
        {
            get
            {
                return (QuestType)_type;
            }
        }
        public QuestStatus status
        {
            get
            {
                return (QuestStatus)_status;
            }

            set
            {
                _status = (int)value;
            }
        }
        public int randomRewardId
        {
            get
            {
                return _randomRewardId;
            }
        }
        public long jobId
        {
            get
            {
                return _jobId;
            }

            set
            {
                _jobId = value;
            }
        }

        /// <summary>
        /// Returns false when the base check rejects the payload or time; otherwise true if any
        /// field update reported true.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
                return false;

            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_QUEST_QUEST_ID, ref _questId);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_QUEST_INTERNAL_ID, ref _internalId);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_QUEST_TYPE, ref _type);
            // The status is read into a copy so the old value is still in _status for the
            // comparison; decoding straight into _status would lose the active-to-completed step.
            int newStatus = _status;
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_QUEST_STATUS, ref newStatus);
            if (newStatus == (int)TimerQuestData.QuestStatus.STATUS_COMPLETED
                && _status == (int)TimerQuestData.QuestStatus.STATUS_ACTIVE)
            {
                // Fires only on the step from active, 2, to completed, 3; a first decode (old
                // value 0) or completed to collected does not call it.
                PlayerData.inst.QuestManager.Public_AllianceQuestEnd(-1);
            }
            _status = newStatus;
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_QUEST_JOB_ID, ref _jobId);

            return ret;
        }

        /// <summary>
        /// Returns INVALID_ID, 0, when the payload is not a hashtable or has no quest_id; the id is
        /// parsed as an int although questId is a long.
        /// </summary>
        public static int GetQuestId(object orgData)
        {
            Hashtable data;
            if (CheckAndParseOrgData(orgData, out data))
            {
                if (data[Params.TIMER_QUEST_QUEST_ID] != null)
                {
                    return int.Parse(data[Params.TIMER_QUEST_QUEST_ID].ToString());
                }
            }
            return INVALID_ID;
        }

        /// <summary>
        /// Built once from questId on first access and kept; a later change to questId does not
        /// rebuild it.
        /// </summary>
        public QuestRewardAgent RewardAgent
        {
            get
            {
                if (_agent == null)
                    _agent = new QuestRewardAgent(questId);
                return _agent;
            }
        }

        public System.Collections.Generic.List<QuestReward> Rewards
        {
            get
            {
                return RewardAgent.Rewards;
            }
        }

        /// <summary>
        /// Created on first access from internalId and questId, then reused as RewardAgent is.
        /// </summary>
        public BasePresent Present
        {
            get
            {
                if (_present == null)
                {
                    _present = BasePresent.Create(internalId, questId);
                }

                return _present;
            }
        }
    }
}
