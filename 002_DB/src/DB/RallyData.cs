/*
 * Holds the client copy of one rally: owner, target, map location, wait window, slot occupancy and
 * the march that carries the attack, all decoded from a server hashtable. Decode stamps the update
 * time and copies the scalar fields. It then rebuilds the joined and reserved slot maps through
 * DecodeSlotInfos and calls _StartTimer, which keeps at most one client job (_jobId) for a player
 * taking part. That job counts down either the gathering wait or the attack march. The phase is
 * never stored: the state property derives it from the done flag, the server clock and the rally
 * march id. A decode whose state is done removes the record from the rally database and drops its
 * job.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class RallyData : BaseData
    {
        /// <summary>
        /// Keys read from the server hashtable by Decode; the time start and end values go to the
        /// wait-duration decoder rather than into fields of their own.
        /// </summary>
        public struct Params
        {
            public const string KEY = "rally";

            public const string RALLY_ID			    = "rally_id";
            public const string RALLY_MARCH_ID			= "march_id";
            public const string RALLY_STATE				= "state";
            public const string RALLY_WAIT_TIME_DURATION = "wait_time_duration";

            public const string RALLY_OWNER_UID			= "uid";
            public const string RALLY_OWNER_CITY_ID     = "city_id";
            public const string RALLY_OWNER_ALLIANCE_ID	= "alliance_id";

            public const string RALLY_TARGET_UID        = "opp_uid";
            public const string RALLY_TARGET_ALLIANCE_ID= "opp_alliance_id";
            public const string RALLY_TARGET_CIYT_ID    = "opp_city_id";

            public const string RALLY_TIME_START        = "time_start";
            public const string RALLY_TIME_END          = "time_end";

            public const string RALLY_SLOT_INFO_KEY     = "slots_info";
            public const string RALLY_SLOT_UNLOCK_NUMBER= "slots_num";

            public const string RALLY_BOSS_ID           = "boss_id";
            public const string RALLY_FORTRESS_ID       = "fortress_id";

            public const string RALLY_WORLD_ID          = "world_id";
            public const string RALLY_MAP_X             = "map_x";
            public const string RALLY_MAP_Y             = "map_y";

            public const string RALLY_TYPE              = "type";

        }

        /// <summary>
        /// Phases returned by the state property; invalid is never returned by it, and done comes
        /// only from the server's state string.
        /// </summary>
        public enum RallyState
        {
            invalid = 0,
            waitRallying = 1,
            waitAttacking = 2,
            attacking = 3,
            done = 4,
        }

        public enum RallyType
        { 
            TYPE_RALLY_PVP = 0,
            TYPE_RALLY_GVE = 1,
        }

        /// <summary>
        /// Initial rallyId set by the constructor, so a record that never decoded an id reads -1
        /// rather than 0.
        /// </summary>
        public const long INVALID_ID = -1L;
        public const int FREE_RALLY_SLOT_NUMBER = 3;
        public const int MAX_RALLY_SLOT_NUMBER = 50;

        private long _rallyId;

        private Coordinate _location;
        /// <summary>
        /// Id of the single client job this rally owns; 0 means none, which is the value
        /// RemoveTimer checks and restores.
        /// </summary>
        private long   _jobId;
        private TimeDurationInfo _waitTimeDuration;

        private long _owneUid;
        private long _ownerCityId;
        private long _ownerAllianceId;

        private long _targetUid;
        private int _bossId;
        private int _fortressId;
        private long _targetCityId;
        private long _targetAllianceId;

        /// <summary>
        /// Both maps are keyed by player uid: joined holds players whose march is in the rally,
        /// unlockForUser holds slots reserved for a player with no march yet. Both are rebuilt
        /// whenever a decode carries slots_info.
        /// </summary>
        public Dictionary<long, RallySlotInfo> slotsInfo_joined;
        public Dictionary<long, RallySlotInfo> slotsInfo_unlockForUser;

        private long _rallyMarchId;

        private int _type;

        /// <summary>
        /// True when the current player has joined or holds a reserved slot; while it is false,
        /// _StartTimer only drops the job.
        /// </summary>
        private bool _isJoined;
        private bool _isUnlockSpecialSlot;
        private int _unlockSlotNumber;

        /// <summary>
        /// Set when the server state string equals done; it overrides the time-based phases in
        /// state.
        /// </summary>
        private bool _isDone;

        public RallyData()
        {
            rallyId = INVALID_ID;
            slotsInfo_joined = new Dictionary<long, RallySlotInfo>();
            slotsInfo_unlockForUser = new Dictionary<long, RallySlotInfo>();
        }

        public long rallyId
        {
            get
            {
                return _rallyId;
            }
            private set { _rallyId = value; }
        }

        public Coordinate location
        {
            get { return _location; }
        }

        public long jobId
        {
            get { return _jobId; }
        }

        public TimeDurationInfo waitTimeDuration
        {
            get { return _waitTimeDuration; }
        }

        public long ownerUid
        {
            get { return _owneUid; }
        }

        public long ownerCityId
        {
            get { return _ownerCityId; }
        }

        public long ownerAllianceId
        {
            get { return _ownerAllianceId; }
        }

        public long targetUid
        {
            get { return _targetUid; }
        }

        public int bossId
        { get { return _bossId; } }

        public int fortressId
        { get { return _fortressId; } }

        public long targetCityId
        {
            get { return _targetCityId; }
        }

        public long targetAllianceId
        {
            get { return _targetAllianceId; }
        }

        public long rallyMarchId
        {
            get { return _rallyMarchId; }
        }

        public RallyType type
        {
            get
            {
                return (RallyType)_type;
            }
        }

        public bool isJoined
        {
            get { return _isJoined; }
        }

        public bool isUnlockSlot { get { return _isUnlockSpecialSlot; } }
        public int unlockSlotNumber { get { return _unlockSlotNumber; } }

        /// <summary>
        /// Slots still locked out of the fixed total, for example 50 - 3 = 47 with three unlocked;
        /// Unlock refuses once this reaches zero.
        /// </summary>
        public int lockSlotNumber
        {
            get { return MAX_RALLY_SLOT_NUMBER - unlockSlotNumber; }
        }

        public long maxTroopsCount { get; private set; }

        /// <summary>
        /// Sums the troop count of each joined slot's march found in the march database; a slot
        /// whose march is not loaded adds nothing.
        /// </summary>
        public long totalTroopsCount
        {
            get
            {
                int ret = 0;
                foreach (long key in slotsInfo_joined.Keys)
                {
                    if (DBManager.inst.DB_March.Get(slotsInfo_joined[key].marchId) != null)
                    {
                        ret += GameEngine.Instance.DBManager.DB_March.Get(slotsInfo_joined[key].marchId).troopsInfo.totalCount;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// True whenever the rally owner's alliance differs from the current player's alliance.
        /// </summary>
        public bool IsDefense()
        {
            return !(ownerAllianceId == PlayerData.inst.allianceId);
        }

        public long totalTroopsCapacity { get; private set; }

        /// <summary>
        /// Worked through with a wait end time of 1200: at server time 1000 it is waitRallying, at
        /// 1300 with march id 0 waitAttacking, at 1300 with march id 77 attacking; done wins over
        /// all of these.
        /// </summary>
        public RallyState state
        {
            get
            {
                if (_isDone)
                    return RallyState.done;
                if (NetServerTime.inst.ServerTimestamp < _waitTimeDuration.endTime)
                {
                    return RallyState.waitRallying;
                }
                else
                {
                    if (_rallyMarchId == 0)
                    {
                        return RallyState.waitAttacking;
                    }
                    else
                    {
                        return RallyState.attacking;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any field decode reported true. The update time is stored before the
        /// payload is inspected, so a payload rejected below still uses up that time. Slots are
        /// decoded before _StartTimer because the timer step reads isJoined and the player's slot.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckUpdateTime(updateTime)) return false;
            _updateTime = updateTime;

            if (orgData == null) return false;

            // A bare number payload is taken as the id and rejected. Otherwise the id is read from
            // rally_id below.
            long parsedId;
            if (long.TryParse(orgData.ToString(), out parsedId))
            {
                _rallyId = parsedId;
                return false;
            }

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return false;
            }

            bool ret = false;
            // The results are ORed with |=, which does not short-circuit, so every field is still
            // read after one reports a change.
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_ID, ref _rallyId);

            if (data[Params.RALLY_STATE] != null)
            {
                // Only the string done sets the flag; any other state string clears it, and a
                // payload without state leaves it as it was.
                _isDone = data[Params.RALLY_STATE].ToString() == "done";
                
            }
            
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_WORLD_ID, ref _location.K);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_MAP_X, ref _location.X);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_MAP_Y, ref _location.Y);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_MARCH_ID, ref _rallyMarchId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_OWNER_UID, ref _owneUid);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_OWNER_CITY_ID, ref _ownerCityId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_OWNER_ALLIANCE_ID, ref _ownerAllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_TARGET_UID, ref _targetUid);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_TARGET_CIYT_ID, ref _targetCityId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_TARGET_ALLIANCE_ID, ref _targetAllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_BOSS_ID, ref _bossId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_FORTRESS_ID, ref _fortressId);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_TYPE, ref _type);            
            // The wait end time decoded here is what state and _StartTimer compare with the server
            // clock.
            ret |= _waitTimeDuration.Decode(data[Params.RALLY_TIME_START], data[Params.RALLY_TIME_END]);
            ret |= DecodeSlotInfos(data);

            _StartTimer();

            // Removal comes after _StartTimer, so Dispose also clears any job that step created or
            // kept.
            if (_isDone) //移除数据
            {
                Remove(updateTime);
            }
            return ret;
        }

        /// <summary>
        /// Always refreshes the unlock count; only when slots_info is present are the maps and
        /// current-player flags rebuilt, otherwise the previous ones stay. Each entry's key is the
        /// uid and its value the march id: uid with march 0 becomes a reserved slot, uid with a
        /// march a joined slot.
        /// </summary>
        private bool DecodeSlotInfos(object orgData)
        {
            if (orgData == null) return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;

            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_SLOT_UNLOCK_NUMBER, ref _unlockSlotNumber);

            Hashtable table = data[Params.RALLY_SLOT_INFO_KEY] as Hashtable;
            if (table == null) return ret;

            // Reset before the loop so a player who left in this update no longer counts as
            // joined.
            _isJoined = false;
            _isUnlockSpecialSlot = false;

            slotsInfo_joined.Clear();
            slotsInfo_unlockForUser.Clear();

            // Entries with uid 0 decode as locked and are dropped; RallySlotInfo.Decode never
            // yields empty, so no case is needed for it.
            foreach (string campSlotKey in table.Keys)
            {
                RallySlotInfo info = new RallySlotInfo();
                ret |= info.Decode(campSlotKey, table[campSlotKey]);
                switch (info.state)
                {

                    case RallySlotInfo.RallyState.joined:
                        {
                            slotsInfo_joined.Add(info.uid, info);
                            _isJoined |= info.uid == GameEngine.Instance.PlayerData.uid;
                        }
                        break;
                    case RallySlotInfo.RallyState.unlockedForUser:
                        {
                            slotsInfo_unlockForUser.Add(info.uid, info);
                            _isUnlockSpecialSlot |= info.uid == GameEngine.Instance.PlayerData.uid;
                            // A reserved slot for the current player also counts as joined, so
                            // _StartTimer does not drop the job for that player.
                            _isJoined |= _isUnlockSpecialSlot;
                        }
                        break;
                    case RallySlotInfo.RallyState.locked:
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// With no live job, it creates a marching job while attacking, or a wait job inside the
        /// gathering window; with a live job it only retargets it to the march when attacking. Both
        /// job kinds finish through OnMarchTimerEnd.
        /// </summary>
        private void _StartTimer()
        {
            //玩家没有加入该次集结。
            if (!isJoined)
            {
                RemoveTimer();
                return;
            }

            //设定集结结束时间或者行军时间
            JobHandle handle = JobManager.Instance.GetJob(_jobId);

            if (handle == null)
            {
                // Times come from the rally march itself; if that march is not loaded yet no job
                // is made, and the next decode tries again.
                if (state == RallyState.attacking)
                {
                    //行军时间
                    MarchData marchData = DBManager.inst.DB_March.Get(rallyMarchId);
                    if (marchData != null)
                    {
                        Hashtable jobData = new Hashtable();
                        jobData["marchId"] = marchData.marchId;
                        jobData["marchData"] = marchData;
                        _jobId = JobManager.Instance.CreateClientJob(JobEvent.JOB_PVP_MARCHING, marchData.timeDuration.startTime, marchData.timeDuration.endTime, jobData, OnMarchTimerEnd);

                    }

                }
                else if (_waitTimeDuration.duration > 0 && NetServerTime.inst.ServerTimestamp < _waitTimeDuration.endTime)
                {
                    //集合时间                                        
                    RallySlotInfo myInfo;
                    // Only a player with a joined slot gets a wait job; one holding just a
                    // reserved slot returns here with none.
                    if (!slotsInfo_joined.TryGetValue(PlayerData.inst.uid, out myInfo))
                        return;
                    MarchData data = DBManager.inst.DB_March.Get(myInfo.marchId);

                    //march数据可能已经从本地删除。
                    if (data != null && data.state == MarchData.MarchState.rallying && data.jobId == 0)
                    {
                        // Created only for a march still rallying whose own jobId is 0, so no
                        // second countdown is added when the march already has a job.
                        Hashtable jobData = new Hashtable();

                        jobData[Params.RALLY_ID] = rallyId;
                        jobData["marchData"] = data;
                        jobData["march_id"] = data.marchId;

                        _jobId = JobManager.Instance.CreateClientJob(JobEvent.JOB_PVP_WAIT_RALLY, _waitTimeDuration.startTime, _waitTimeDuration.endTime, jobData, OnMarchTimerEnd);
                    }
                }
            }
            else
            {
                // A live job changes only once the rally is attacking: it is reset to a marching
                // job over the rally march's times with new data and callback. In other phases it
                // is left running.
                if (state == RallyState.attacking)
                {
                    MarchData marchData = DBManager.inst.DB_March.Get(rallyMarchId);
                    if (marchData == null)
                        return;
                    Hashtable jobData = new Hashtable();
                    jobData["marchId"] = marchData.marchId;
                    jobData["marchData"] = marchData;

                    handle.Reset(JobEvent.JOB_PVP_MARCHING, marchData.timeDuration.startTime, marchData.timeDuration.endTime);
                    handle.Data = jobData;
                    handle.OnFinished = this.OnMarchTimerEnd;
                }
            }
        }

        /// <summary>
        /// Drops the finished job and notifies rally listeners so they read the new phase.
        /// </summary>
        private void OnMarchTimerEnd()
        {
            RemoveTimer();
            DBManager.inst.DB_Rally.Publish_OnRallyDataChanged(_rallyId);
        }

        /// <summary>
        /// Does nothing when _jobId is already 0; otherwise removes the job and clears the id so a
        /// later _StartTimer can create a new one.
        /// </summary>
        private void RemoveTimer()
        {
            if (_jobId != 0)
            {
                JobManager.Instance.RemoveJob(_jobId);
                this._jobId = 0;
            }
        }

        /// <summary>
        /// Returns false if the uid is already joined; otherwise moves it out of the reserved map,
        /// if there, into the joined map. Only the maps change; isJoined and the unlock count stay
        /// as they were.
        /// </summary>
        public bool MarchJoin(long inMarchId, long inUid)
        {
            if (slotsInfo_joined.ContainsKey(inUid)) return false;
            if (slotsInfo_unlockForUser.ContainsKey(inUid))
            {
                slotsInfo_unlockForUser.Remove(inUid);
            }
            slotsInfo_joined.Add(inUid, new RallySlotInfo() { uid = inUid, marchId = inMarchId, state = RallySlotInfo.RallyState.joined });
            return true;
        }

        /// <summary>
        /// Returns false once no locked slots remain. A nonzero uid gets a reserved slot, and
        /// Dictionary.Add throws if that uid is already reserved. unlockSlotNumber is not changed
        /// here.
        /// </summary>
        public bool Unlock(long inUid = 0)
        {
            if (lockSlotNumber <= 0) return false;

            if (inUid != 0)
            {
                slotsInfo_unlockForUser.Add(inUid, new RallySlotInfo() {uid = inUid, marchId = 0, state = RallySlotInfo.RallyState.unlockedForUser });
                _isUnlockSpecialSlot |= inUid == GameEngine.Instance.PlayerData.uid;
            }
            return true;
        }


        private void Dispose()
        {
            RemoveTimer();
        }

        private void Remove(long updateTime)
        {
            DBManager.inst.DB_Rally.Remove(rallyId, updateTime);
            Dispose();
        }

        public string ShowInfo()
        {
            string str = "<color=#FFFF00>Rally Data : " + rallyId + "</color>\n";

            str += "State : " + state + "\n";
            str += "Wait Time : (" + _waitTimeDuration.startTime % 1000 + " -> " + _waitTimeDuration.endTime % 1000 + ")\n";
            str += "Owner player : " + _owneUid + "\n";
            str += "Owner alliance : " + _ownerAllianceId + "\n";
            str += "Target player : " + _targetUid + "\n";
            str += "Target Alliance : " + targetAllianceId + "\n";
            str += "Rally March Id : " + rallyMarchId + "\n";
            str += "rally slot (joined : " + slotsInfo_joined.Count + " , unSlot : " + slotsInfo_unlockForUser.Count + ", free slot :" + unlockSlotNumber + ")\n";

            str += "Joined Info : \n";
            foreach (long key in slotsInfo_joined.Keys)
            {
                str += "  " + slotsInfo_joined[key].state + " -- " + slotsInfo_joined[key].marchId + " -- " + slotsInfo_joined[key].uid + "\n";
            }

            str += "Unlocked Info : \n";
            foreach (long key in slotsInfo_unlockForUser.Keys)
            {
                str += "  " + slotsInfo_unlockForUser[key].state + " -- " + slotsInfo_unlockForUser[key].marchId + " -- " + slotsInfo_unlockForUser[key].uid + "\n";
            }

            return str;
        }
    }

    /// <summary>
    /// One slot from a slots_info entry: the key is the uid and the value the march id, and Decode
    /// picks the state from which of them are zero.
    /// </summary>
    public struct RallySlotInfo
    {
        public struct Params
        {
            public const string RALLY_SLOT_STATE = "rally_slot_state";
            public const string RALLY_SLOT_UID = "uid";
            public const string RALLY_SLOT_MARCH = "rally_march";
        }

        public enum RallyState
        {
            locked, //需要判断剩余联盟资源
            unlockedForUser, //当前用户可用
            empty,  //当前槽位空缺
            joined, //当前槽位已经坐人
        }

        public RallyState state;
        public long uid;
        public long marchId;

        private static RallySlotInfo _lockSlot = new RallySlotInfo() { uid = 0, marchId = 0, state = RallyState.locked };
        private static RallySlotInfo _emptyUnlockSlot = new RallySlotInfo() {uid = 0, marchId = 0, state = RallyState.empty};
     
        /// <summary>
        /// Returns true if either number parsed, except that uid 0 gives locked and false.
        /// Examples: uid 5, march 0 gives unlockedForUser; uid 5, march 9 gives joined.
        /// </summary>
        public bool Decode(object inUid, object inMarchId)
        {
            bool ret = false;

            ret |= long.TryParse(inUid.ToString(), out uid);
            ret |= long.TryParse(inMarchId.ToString(), out marchId);

            if (uid != 0)
            {
                if (marchId == 0)
                {
                    state = RallyState.unlockedForUser;
                    return ret;
                }
                else
                {
                    state = RallyState.joined;
                    return ret;
                }                
            }
            else
            {
                state = RallyState.locked;
                return false;
            }
        }

        public static RallySlotInfo LockedSlot()
        {
            return _lockSlot;
        }

        public static RallySlotInfo UnlockedSlot()
        {
            return _emptyUnlockSlot;
        }

    }
}
