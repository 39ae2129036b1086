/*
 * Caches alliance war state fetched from the server: per-rally capacity and count in WarData, the
 * current march id list, knight march entries and a paged war log. LoadData and LoadWarDetalData
 * refresh one rally and the shared march lists from a response, then pass the rally id to the
 * caller's callback. LoadDatas refreshes everything and calls loadDatasCallback. LoadLogs pages
 * the log by index and resets it when asked for index 0. Callbacks fire only when the request
 * succeeds.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using DB;

public class AllianceWarManager
{

    /// <summary>
    /// Capacity and count for rallies and defenses, read from a hashtable by the key names in
    /// Params.
    /// </summary>
    public class WarData
    {
        public struct Params
        {
            public const string RALLY_CAPACITY = "rally_limit";
            public const string RALLY_COUNT = "rally_number";
            public const string REINFORCE_CAPACITY = "defense_limit";
            public const string REINFORCE_COUNT = "defense_number";
        }

        public long rallyCapacity;
        public int rallyCount;
        public long defenseCapacity;
        public int defenseCount;

        /// <summary>
        /// Returns false and changes nothing when the input does not parse as a hashtable.
        /// Otherwise it writes into the existing fields, so decoding again updates the same object
        /// in place.
        /// </summary>
        public bool Decode(System.Object orgData)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return false;
            DatabaseTools.UpdateData(data, WarData.Params.RALLY_CAPACITY, ref rallyCapacity);
            DatabaseTools.UpdateData(data, WarData.Params.RALLY_COUNT, ref rallyCount);
            DatabaseTools.UpdateData(data, WarData.Params.REINFORCE_CAPACITY, ref defenseCapacity);
            DatabaseTools.UpdateData(data, WarData.Params.REINFORCE_COUNT, ref defenseCount);
            return true;
        }
    }

    /// <summary>
    /// A knight march entry. After reading march_id, Decode looks up that march in the local march
    /// database and then its owner's NPC config; knightInfo stays null when the march is not found.
    /// </summary>
    public class KnightWarData
    {
        public struct Params
        {
            public const string MARCH_ID = "march_id";
            public const string REINFORCE_COUNT = "defense_number";
        }

        public long marchId;
        public int defenseCount;
        public NPC_Info knightInfo;

        public bool Decode(System.Object orgData)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return false;
            DatabaseTools.UpdateData(data, Params.MARCH_ID, ref marchId);
            DatabaseTools.UpdateData(data, Params.REINFORCE_COUNT, ref defenseCount);
            var march = DBManager.inst.DB_March.Get(marchId);
            if (march != null)
            {
                knightInfo = ConfigManager.inst.DB_NPC.GetDataByUid(march.ownerUid);
            }

            return true;
        }
    }

    /// <summary>
    /// One war log entry between an owner player and a target player; ally and enemy are chosen by
    /// comparing each side's allianceId with the player's current alliance.
    /// </summary>
    public class LogData
    {
        public class AllianceWarPlayerData
        {
            public struct Params
            {
                public const string USER_ID = "uid";
                public const string USER_NAME = "uname";
                public const string ALLIANCE_ID = "aid";
                public const string ALLIANCE_NAME = "aname";
                public const string ALLIANCE_TAG = "atag";
            }
            public long uid;
            public string name;
            public long allianceId;
            public string allianceName;
            public string allianceTag;

            public bool Decode(System.Object orgData)
            {
                Hashtable data;
                if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                    return false;
                DatabaseTools.UpdateData(data, Params.USER_ID, ref uid);
                DatabaseTools.UpdateData(data, Params.USER_NAME, ref name);
                DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
                DatabaseTools.UpdateData(data, Params.ALLIANCE_NAME, ref allianceName);
                DatabaseTools.UpdateData(data, Params.ALLIANCE_TAG, ref allianceTag);
                return true;
            }
        }

        public struct Params
        {
            public const string OWNER = "owner";
            public const string TARGET = "target";
            public const string INDEX = "id";
            public const string WIN_ID = "win_id";
            public const string END_TIME = "end_time";
        }

        public int index;
        public int win_id;
        public int endTime;
        public AllianceWarPlayerData owner = new AllianceWarPlayerData();
        public AllianceWarPlayerData target = new AllianceWarPlayerData();

        /// <summary>
        /// If neither side is in the player's alliance, ally is target and enemy is owner; if both
        /// are, both return owner.
        /// </summary>
        public AllianceWarPlayerData ally { get { return owner.allianceId == PlayerData.inst.allianceId ? owner : target; } }
        public AllianceWarPlayerData enemy { get { return owner.allianceId != PlayerData.inst.allianceId ? owner : target; } }

        public bool Decode(System.Object orgData)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return false;
            // The results of the two side decodes are not checked; only the outer hashtable
            // decides what Decode returns.
            owner.Decode(data[Params.OWNER]);
            target.Decode(data[Params.TARGET]);
            DatabaseTools.UpdateData(data, Params.INDEX, ref index);
            DatabaseTools.UpdateData(data, Params.WIN_ID, ref win_id);
            DatabaseTools.UpdateData(data, Params.END_TIME, ref endTime);
            return true;
        }
        /// <summary>
        /// Compares win_id with the uid of the player's own side: with the owner in the player's
        /// alliance and owner uid 42, win_id 42 gives true.
        /// </summary>
        public bool isAllyWin
        {
            get
            {
                if (owner.allianceId == PlayerData.inst.allianceId)
                {
                    return owner.uid == win_id;
                }
                else
                {
                    return target.uid == win_id;
                }
            }
        }

        public bool isStarter
        {
            get
            {
                return owner.allianceId == PlayerData.inst.allianceId;
            }
        }
    }

    /// <summary>
    /// Keyed by rally id; the load methods add entries and GetData reads them.
    /// </summary>
    private Dictionary<long, WarData> warRallys = new Dictionary<long, WarData>();

    public List<long> warMarchs = new List<long>();

    public List<KnightWarData> knightMarches = new List<KnightWarData>();

    public List<LogData> logs = new List<LogData>();
    /// <summary>
    /// Indexes of logs already in logs, used by UpdateLogs to skip repeats across pages.
    /// </summary>
    private List<long> _logId = new List<long>();

    /// <summary>
    /// Set to the index of the last newly added log; reset to 0 when LoadLogs clears the list.
    /// </summary>
    public int lastLogIndex { get; private set; }

    public Action loadDatasCallback;

    /// <summary>
    /// Requests Alliance:loadWarDetail for one rally and alliance. rally_limit in the reply is
    /// keyed by the rally id as a string, so rallyId 7 reads rally_limit["7"]; that entry updates
    /// the cached WarData or creates one. march_list replaces warMarchs only when it is a list. A
    /// knight_limit key clears knightMarches even if its value is not a list.
    /// </summary>
    public void LoadWarDetalData(long rallyId, long alliance_id, System.Action<long> callback = null)
    {
        RequestManager.inst.SendRequest("Alliance:loadWarDetail", Utils.Hash("rally_id", rallyId,"alliance_id", alliance_id), (bool result, object orgRes) => {
            if(result)
            {
                Hashtable data = orgRes as Hashtable;
                if(data != null && data.ContainsKey(WarData.Params.RALLY_CAPACITY))
                {
                    Hashtable tmp = data[WarData.Params.RALLY_CAPACITY] as Hashtable;
                    if(tmp != null && tmp.ContainsKey(rallyId.ToString()))
                    {
                        tmp = tmp[rallyId.ToString()] as Hashtable;
                        if(warRallys.ContainsKey(rallyId))
                        {
                            // Decodes into the cached object, so anything already holding it sees
                            // the new values.
                            warRallys[rallyId].Decode(tmp);
                        }
                        else
                        {
                            WarData wd = new WarData();
                            wd.Decode(tmp);
                            warRallys.Add(rallyId, wd);
                        }

                    }
                }
                if(data != null && data.ContainsKey("march_list"))
                {
                    ArrayList tmp = data["march_list"] as ArrayList;
                    if(tmp != null)
                    {
                        warMarchs.Clear();
                        for(int i=0; i<tmp.Count; ++i)
                        {
                            // Ids go through long.Parse, matching the long march ids in the list.
                            warMarchs.Add(long.Parse(tmp[i].ToString()));
                        }
                    }
                }
                if(data != null && data.ContainsKey("knight_limit"))
                {
                    knightMarches.Clear();
                    ArrayList tmp = data["knight_limit"] as ArrayList;
                    if(tmp != null)
                    {
                        for(int i=0;i<tmp.Count;++i)
                        {
                            KnightWarData kd = new KnightWarData();
                            kd.Decode(tmp[i]);
                            knightMarches.Add(kd);
                        }
                    }
                }
                if (callback != null)
                {
                    callback(rallyId);
                }
            }
        }, true);
    }

    /// <summary>
    /// Handles the reply the same way as LoadWarDetalData, but sends Alliance:loadWarList with only
    /// the rally id.
    /// </summary>
    public void LoadData(long rallyId, System.Action<long> callback = null)
    {
        RequestManager.inst.SendRequest("Alliance:loadWarList", Utils.Hash("rally_id", rallyId), (bool result, object orgRes) => {
            if(result)
            {
                Hashtable hashtable = orgRes as Hashtable;
                if(hashtable != null && hashtable.ContainsKey(WarData.Params.RALLY_CAPACITY))
                {
                    Hashtable rallyTable = hashtable[WarData.Params.RALLY_CAPACITY] as Hashtable;
                    if(rallyTable != null && rallyTable.ContainsKey(rallyId.ToString()))
                    {
                        rallyTable = rallyTable[rallyId.ToString()] as Hashtable;
                        if(warRallys.ContainsKey(rallyId))
                        {
                            warRallys[rallyId].Decode(rallyTable);
                        }
                        else
                        {
                            WarData wd = new WarData();
                            wd.Decode(rallyTable);
                            warRallys.Add(rallyId, wd);
                        }

                    }
                }
                if(hashtable != null && hashtable.ContainsKey("march_list"))
                {
                    ArrayList tmp = hashtable["march_list"] as ArrayList;
                    if(tmp != null)
                    {
                        warMarchs.Clear();
                        for(int i=0; i<tmp.Count; ++i)
                        {
                            warMarchs.Add(long.Parse(tmp[i].ToString()));
                        }
                    }
                }
                if(hashtable != null && hashtable.ContainsKey("knight_limit"))
                {
                    knightMarches.Clear();
                    ArrayList tmp = hashtable["knight_limit"] as ArrayList;
                    if(tmp != null)
                    {
                        for(int i=0;i<tmp.Count;++i)
                        {
                            KnightWarData kd = new KnightWarData();
                            kd.Decode(tmp[i]);
                            knightMarches.Add(kd);
                        }
                    }
                }
                if (callback != null)
                {
                    callback(rallyId);
                }
            }
        }, true);
    }

    /// <summary>
    /// Fetches the full war list without a rally filter; the reply goes through UpdateDatas and
    /// then loadDatasCallback.
    /// </summary>
    public void LoadDatas()
    {
        RequestManager.inst.SendRequest("Alliance:loadWarList", null, LoadDataCallback, true);
    }
        
    void LoadDataCallback(bool result, object orgData)
    {
        if (result)
        {
            UpdateDatas(orgData);
            if (loadDatasCallback != null)
            {
                loadDatasCallback();
            }
        }
    }

    /// <summary>
    /// Unlike LoadData, this method leaves rallies already in warRallys unchanged. It adds only new
    /// numeric ids whose data decodes. knightMarches is cleared before the check, so a reply
    /// without a knight_limit list empties it. A missing march_list leaves warMarchs unchanged.
    /// </summary>
    void UpdateDatas(object orgData)
    {
        Hashtable data;
        if(!DatabaseTools.CheckAndParseOrgData(orgData, out data))
        {
            return;
        }
        Hashtable hashtable = data["rally_limit"] as Hashtable;
        if(hashtable != null)
        {
            long rallyId;
            foreach (var item in hashtable.Keys)
            {
                if (long.TryParse(item.ToString(), out rallyId))
                {
                    if (!warRallys.ContainsKey(rallyId))
                    {
                        WarData war = new WarData();
                        if(war.Decode(hashtable[item]))
                        {
                            warRallys.Add(rallyId, war);
                        }
                    }
                }
            }
        }
        ArrayList arrayList = data["march_list"] as ArrayList;
        if(arrayList != null)
        {
            warMarchs.Clear();
            for(int i =0; i<arrayList.Count;++i)
            {
                warMarchs.Add(long.Parse(arrayList[i].ToString()));
            }
        }
        knightMarches.Clear();
        arrayList = data["knight_limit"] as ArrayList;
        if(arrayList != null)
        {
            for(int i =0;i<arrayList.Count;++i)
            {
                KnightWarData kd = new KnightWarData();
                kd.Decode(arrayList[i]);
                knightMarches.Add(kd);
            }
        }
    }

    /// <summary>
    /// Returns null for a rally id not yet loaded.
    /// </summary>
    public WarData GetData(long rallyId)
    {
        if(warRallys.ContainsKey(rallyId))
        {
            return warRallys[rallyId];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The loop does not stop at a match, so with repeated march ids the last match is returned; it
    /// returns null when none match.
    /// </summary>
    public KnightWarData GetKnightWarData(long marchId)
    {
        KnightWarData data = null;
        for (int i = 0; i < knightMarches.Count; ++i)
        {
            if (knightMarches[i].marchId == marchId)
            {
                data = knightMarches[i];
            }
        }
        return data;
    }

    /// <summary>
    /// A lastIndex of 0 resets logs, the seen-index list and lastLogIndex before the page is
    /// merged; any other value appends to the current list.
    /// </summary>
    public void LoadLogs(int lastIndex, Action callback)
    {
        RequestManager.inst.SendLoader("Alliance:loadWarLog", Utils.Hash("index", lastIndex), (bool result, object orgData) =>
        {
            if (result)
            {
                if (lastIndex == 0)
                {
                    logs.Clear();
                    _logId.Clear();
                    lastLogIndex = 0;
                }
                UpdateLogs(orgData);
                if(callback != null)
                {
                    callback();
                }
            }
        }, true, false);
    }

    /// <summary>
    /// Expects a hashtable with a "war_log" list. It skips entries that fail to decode or repeat a
    /// known index. lastLogIndex follows the last entry actually added, in reply order.
    /// </summary>
    public void UpdateLogs(object orgData)
    {
        Hashtable data;
        if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
        {
            return;
        }
        ArrayList logList;
        if(!DatabaseTools.CheckAndParseOrgData(data["war_log"], out logList))
        {
            return;
        }
        for (int i = 0; i < logList.Count; ++i)
        {
            LogData logData = new LogData();
            if (logData.Decode(logList[i]))
            {
                if (_logId.Contains(logData.index))
                {
                    continue;
                }
                logs.Add(logData);
                _logId.Add(logData.index);
                lastLogIndex = logData.index;
            }
        }
    }
}
