/*
 * Schedules local notifications through a native Android bridge, filtering each one by per-type
 * switches from the server and per-ID send limits. Initialize clears old alarms and sets up the
 * bridge. PushLocalNotification only caches; Start sends the cache and then builds reminders once
 * from current jobs, timers and buildings. Clear, reached from Initialize and Stop, cancels
 * scheduled alarms and resets the cache, limits, counts and the once-only flag. SaveSetting writes
 * one switch locally and sends the whole switch table to the server.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DB;
using Funplus;
using I2.Loc;
using UI;

public class NotificationManager
{
    public static int GAME_ID = 0;
    
    public static string GAME_KEY = "YOUR_GAME_KEY";
    
    public static string GAMEOBJECT_NAME = "NotificationManager";

    public NotificationManager() { }

    private static NotificationManager _instance;
    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NotificationManager();
            }
            return _instance;
        }
    }

    bool isInit = false;
    /// <summary>
    /// The request code the native side reported after the last send, saved in PlayerPrefs so Clear
    /// can cancel those alarms in a later session.
    /// </summary>
    private int ANDRIOD_REQUEST_CODE = 0;
    UnityEngine.AndroidJavaObject nativeObj = null;
    /// <summary>
    /// Set once LoadNotifications has run; Clear resets it so the next Start builds reminders
    /// again.
    /// </summary>
    bool flag = false;

    BetterList<NotificationData> localCaches = new BetterList<NotificationData>();

    Dictionary<int, int> settings = new Dictionary<int, int>();       //Notification Setting Config

    Dictionary<string, int> sendCount = new Dictionary<string, int>();    //Notification高频发送次数
    Dictionary<string, int> sendTime = new Dictionary<string, int>();    //已发送次数

    /// <summary>
    /// Replaces all switches with the table's entries, parsing each key and value as int. A result
    /// that is not a Hashtable leaves the switches as they were, and a non-numeric entry makes
    /// int.Parse throw.
    /// </summary>
    public void SetConfig(object result)
    {
        Hashtable ht = result as Hashtable;
        if (ht != null)
        {
            settings.Clear();
            var keyList = ht.Keys.GetEnumerator();
            while (keyList.MoveNext())
            {
                int key = int.Parse(keyList.Current.ToString());
                int value = int.Parse(ht[keyList.Current].ToString());
                settings.Add(key, value);
            }
        }
    }

    void AddSendTimeCount(string id)
    {
        // Only IDs with a limit in sendCount are counted; other IDs are sent without bookkeeping.
        if (sendCount.ContainsKey(id))
        {
            int step = 1;
            if (sendTime.ContainsKey(id))
            {
                sendTime[id] = sendTime[id] + step;
            }
            else
            {
                sendTime.Add(id, step);
            }
        }
    }

    bool CanSend(NotificationData data)
    {
        // A notification with no time left is never scheduled.
        if (data.RemainTime <= 0)
        {
            return false;
        }
        return CheckIDCanSend(data.ID);
    }

    /// <summary>
    /// An empty id always passes, as used by the return-back reminders. A type switched off blocks
    /// it. For an id with a send limit, each actual send is counted, and once the count reaches the
    /// limit the id is blocked until Clear. For example, with the limit 1 for
    /// "resource_building_full", only one reminder is sent until Clear.
    /// </summary>
    bool CheckIDCanSend(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return true;
        }

        NotificationStaticInfo staticInfo = ConfigManager.inst.DB_Notifications.GetData(id);
        int type = staticInfo.type;
        //1. Check Switch
        if (settings.ContainsKey(type) && settings[type] == 0)
        {
            return false;
        }

        //2. Check sendtimes
        if (sendCount.ContainsKey(id))
        {
            if (sendCount[id] <= 0)
            {
                return false;
            }
            if (sendTime.ContainsKey(id))
            {
                return sendTime[id] < sendCount[id];
            }
        }
        return true;
    }

    public bool IsOpen(int type)
    {
        // A type with no saved switch counts as open.
        if (settings.ContainsKey(type))
        {
            return settings[type] == 1;
        }
        return true;
    }

    public void SaveSetting(int type, bool isOpen)
    {
        int value = isOpen ? 1 : 0;
        if (settings.ContainsKey(type))
        {
            settings[type] = value;
        }
        else
        {
            settings.Add(type, value);
        }

        //updateConfigs
        Hashtable param = new Hashtable();
        Hashtable config = new Hashtable();
        // The request carries all types 1 to 7, sending any type never set as open (1); no
        // response handler is passed.
        for (int i = 1; i <= 7; ++i)
        {
            if (settings.ContainsKey(i))
            {
                config.Add(i.ToString(), settings[i]);
            }
            else
            {
                config.Add(i.ToString(), 1);
            }
        }
        param.Add("config", config);
        param.Add("uid", PlayerData.inst.uid);

        RequestManager.inst.SendRequest("player:setNotificationConfig", param, null, false);
    }

    public void Initialize()
    {
        // The saved request code is read before the early return so Clear can cancel alarms from
        // an earlier session.
        ANDRIOD_REQUEST_CODE = UnityEngine.PlayerPrefs.GetInt("notification_request_code");
        if (isInit)
        {
            return;
        }
        // On the first Android setup the bridge does not exist yet, so this Clear only resets the
        // managed lists; the second Clear, after the bridge is created, also cancels native
        // alarms.
        Clear();
        //only for android

        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            if (nativeObj == null)
            {
                nativeObj = new UnityEngine.AndroidJavaObject("com.funplus.notification.NotificationServiceBridge");
                // Android Start service
                nativeObj.Call("startNotificationSerivce");
                ANDRIOD_REQUEST_CODE = UnityEngine.PlayerPrefs.GetInt("notification_request_code");
                Clear();
            }
            
        }
        // Clear has just emptied sendCount, so this Add meets no duplicate key; it limits the
        // resource-full reminder to one send until the next Clear.
        sendCount.Add ("resource_building_full", 1);
    }

    public void PushLocalNotification(NotificationData data)
    {
        // Nothing is scheduled here. Cached items are sent on Start, and Clear drops any that are
        // still waiting.
        localCaches.Add(data);
    }

    public void PushLocalNotification(string configId, int finishTime, params string[] values)
    {
        NotificationData data = NotificationFactory.Instance.CreateData(configId, finishTime, values);
        PushLocalNotification(data);
    }

    /// <summary>
    /// Cached items go out first, then LoadNotifications, which runs only once until the next
    /// Clear.
    /// </summary>
    public void Start()
    {
        foreach (NotificationData data in localCaches)
        {
            Send(data);
        }
        localCaches.Clear();

        LoadNotifications();
    }

    protected void Send(NotificationData data)
    {
        // Only the Android branch schedules anything.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            _AndroidSend(data);
        }
    }

    protected void _AndroidSend(NotificationData data)
    {
        // Runs the switch and limit checks for every item, including ones LoadNotifications has
        // already checked.
        if (!CanSend(data))
        { 
            return;
        }

        if (nativeObj != null)
        {
            data.Data = "Test~~~Notification Data~!!!";
            // RemainTime is passed to the native call as the alarm's delay.
            nativeObj.Call("sendNotification", data.MessageName, data.MessageTitle, data.Message, data.Data, data.RemainTime);
            if (!string.IsNullOrEmpty(data.ID))
            {
                AddSendTimeCount(data.ID);
            }
            // The code is read back after each send and saved, so the last value is the one Clear
            // uses to cancel.
            ANDRIOD_REQUEST_CODE = nativeObj.GetStatic<int>("REQUEST_CODE");
            UnityEngine.PlayerPrefs.SetInt("notification_request_code", ANDRIOD_REQUEST_CODE);
        }
    }

    /// <summary>
    /// Treats the string as whole seconds since 1970; appending seven zeros turns seconds into
    /// 100-ns ticks. Example: "60" becomes 600000000 ticks, 60 s after the epoch shifted to local
    /// time. A non-numeric string makes long.Parse throw.
    /// </summary>
    public static DateTime GetTime(string timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    /// <summary>
    /// Inverse of GetTime: the whole seconds from the local-time epoch, truncated to int.
    /// </summary>
    public static int ConvertDateTimeInt(System.DateTime time)
    {
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }


    public void Stop()
    {
        // Clear also removes the resource-full limit; Initialize adds it back.
        Clear();
    }

    public void GetActivtyNotifcationData()
    {
        // Both Java handles sit in using blocks, so their JNI references are released after the
        // call.
        using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (UnityEngine.AndroidJavaObject jo = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
            {
                string data = jo.Call<string>("getNotificationData");
            }
        }
    }


    /// <summary>
    /// Schedules 31 reminders: one at 2 days, then 30 more at 5, 10, ... 150 days. They carry no
    /// ID, so CheckIDCanSend always passes them and they are not counted.
    /// </summary>
    public void SendReturnBackNotification()
    {
        int count = 30;
        int remainTime = 2 * 24 * 60 * 60;
        string message = ScriptLocalization.Get("notification_call_back", false);

        NotificationData data = new NotificationData();
        data.Message = message;
        data.RemainTime = remainTime;
        this.Send(data);

        remainTime = 24 * 60 * 60;
        for (int i = 0; i < count; ++i)
        {
            data = new NotificationData();
            data.Message = message;
            // Example: i = 0 gives 86400 * 1 * 5 = 432000, five days; i = 29 gives 150 days.
            data.RemainTime = remainTime * (i+1) * 5;
            this.Send(data);
        }
    }

    private void LoadNotifications()
    {
        // The flag makes this run once per Clear cycle, so repeated Start calls do not schedule
        // the same reminders twice.
        if (flag)
        {
            return;
        }
        flag = true;

        string notificationType = "build_finish";
        // Each block checks its type first and skips its lookups if that type is switched off or
        // its limit is used up.
        if (CheckIDCanSend(notificationType))
        {
            Dictionary<long, bool> buildingIdCaches = new Dictionary<long, bool>();
            Dictionary<long, JobHandle> buildingJobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_CONSTRUCTION);
            if (buildingJobs != null)
            {
                foreach (JobHandle job in buildingJobs.Values)
                {
                    // Jobs without data, without a numeric building_id, or whose building is not
                    // found are skipped; the building's localized name becomes placeholder 1.
                    if (job == null)
                    {
                        continue;
                    }
                    Hashtable data = job.Data as Hashtable;
                    if (data == null)
                    {
                        continue;
                    }
                    string buildingId = string.Empty;
                    if (data.ContainsKey("building_id"))
                    {
                        buildingId = data["building_id"].ToString();
                    }
                    if (string.IsNullOrEmpty(buildingId))
                    {
                        continue;
                    }
                    long id = 0;
                    if (!long.TryParse(buildingId, out id))
                    {
                        continue;
                    }
                    CityManager.BuildingItem item = CityManager.inst.GetBuildingFromID(id);
                    if (item != null)
                    {
                        BuildingInfo infomation = ConfigManager.inst.DB_Building.GetData(item.mType, item.mLevel);
                        string message = ScriptLocalization.Get(infomation.Building_LOC_ID, false);
                        NotificationData data1 = NotificationFactory.Instance.CreateData(notificationType, job.LeftTime(), message);
                        this.Send(data1);
                    }
                }
            }
        }

        if (CheckIDCanSend("timer_chest"))
        {
            // The time left is the chest update time minus the server time; a value of zero or
            // less is dropped by CanSend.
            NotificationData data = NotificationFactory.Instance.CreateData("timer_chest", DBManager.inst.DB_Local_TimerChest.chestUpdateTime - NetServerTime.inst.ServerTimestamp);
            this.Send(data);
        }


        if (CheckIDCanSend("protection_time_up"))
        {
            JobHandle protectJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_PEACE_SHIELD);
            if (protectJob != null)
            {
                NotificationData data = NotificationFactory.Instance.CreateData("protection_time_up", (protectJob.LeftTime()));
                this.Send(data);
            }
        }
        if (CheckIDCanSend("resource_building_full"))
        {
            //资源建筑满载
            BuildingControllerResource building = CitadelSystem.inst.GetAlmostFullResourceBuilding();
            if (building != null)
            {
                // GetFullLeftTime is truncated to int for RemainTime.
                NotificationData data = NotificationFactory.Instance.CreateData("resource_building_full", (int)building.GetFullLeftTime());
                this.Send(data);
            }
        }

        // Only research that exists and is in progress gets a reminder, with the research's Name
        // as placeholder 1.
        if (CheckIDCanSend("research_finish") && ResearchManager.inst.CurrentResearch != null && ResearchManager.inst.CurrentResearch.IsInProgress)
        {
            long jobId = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
            JobHandle researchJob = JobManager.Instance.GetJob(jobId);
            if (researchJob != null)
            {
                NotificationData data = NotificationFactory.Instance.CreateData("research_finish", researchJob.LeftTime(), ResearchManager.inst.CurrentResearch.Name);
                this.Send(data);
            }
        }

        if (CheckIDCanSend("equip_produced"))
        {
            JobHandle forgeJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
            if (forgeJob != null)
            {
                // The forged item's ID is read from the job data and parsed as int; its localized
                // name becomes placeholder 1.
                int mainId = int.Parse((forgeJob.Data as Hashtable)["item_property_id"].ToString());
                ConfigEquipmentMainInfo mainInfo = ConfigManager.inst.DB_EquipmentMain.GetData(mainId);
                NotificationData data = NotificationFactory.Instance.CreateData("equip_produced", forgeJob.LeftTime(), mainInfo.LocName);
                this.Send(data);
            }
        }
        CreateTroopNotification();
    }


    /// <summary>
    /// Walks the same training jobs twice: non-trap units go to train_finish and traps to
    /// train_trap_finish, so each type's switch and limit control its own half.
    /// </summary>
    private void CreateTroopNotification()
    {
        if (CheckIDCanSend("train_finish"))
        {
            Dictionary<long, JobHandle> trainJobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_TRAIN_TROOP);
            if (trainJobs != null)
            {
                foreach (JobHandle job in trainJobs.Values)
                {
                    if (job == null)
                    {
                        continue;
                    }
                    Hashtable data = job.Data as Hashtable;
                    if (data == null)
                    {
                        continue;
                    }
                    string troop_class = string.Empty;
                    if (data.ContainsKey("troop_class"))
                    {
                        troop_class = data["troop_class"].ToString();
                    }
                    if (string.IsNullOrEmpty(troop_class))
                    {
                        continue;
                    }
                    Unit_StatisticsInfo statisticsInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troop_class);
                    if (statisticsInfo != null && statisticsInfo.Type != "trap")
                    {
                        // The name key is the unit ID with "_name" appended.
                        string troopName = ScriptLocalization.Get(string.Format("{0}{1}", statisticsInfo.ID, "_name"), false);
                        NotificationData data1 = NotificationFactory.Instance.CreateData("train_finish", job.LeftTime(), troopName);
                        this.Send(data1);
                    }
                }
            }
        }

        if (CheckIDCanSend("train_trap_finish"))
        {
            Dictionary<long, JobHandle> trainJobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_TRAIN_TROOP);
            if (trainJobs != null)
            {
                foreach (JobHandle job in trainJobs.Values)
                {
                    if (job == null)
                    {
                        continue;
                    }
                    Hashtable data = job.Data as Hashtable;
                    if (data == null)
                    {
                        continue;
                    }
                    string troop_class = string.Empty;
                    string morale = string.Empty;
                    if (data.ContainsKey("troop_class"))
                    {
                        troop_class = data["troop_class"].ToString();
                    }
                    if (string.IsNullOrEmpty(troop_class))
                    {
                        continue;
                    }
                    Unit_StatisticsInfo statisticsInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troop_class);
                    if (statisticsInfo != null && statisticsInfo.Type == "trap")
                    {
                        string troopName = ScriptLocalization.Get(string.Format("{0}{1}", statisticsInfo.ID, "_name"), false);
                        NotificationData data1 = NotificationFactory.Instance.CreateData("train_trap_finish", job.LeftTime(), troopName);
                        this.Send(data1);
                    }
                }
            }
        }
    }

    public void ShowFASQs()
    {
        // Opens the support SDK's FAQ screen.
        FunplusHelpshift.Instance.ShowFAQs();
    }

    public void ShowConversation()
    {
        FunplusHelpshift.Instance.ShowConversation();
    }

    void Clear()
    {
        // Cancels native alarms both with the saved request code and without one, then resets the
        // code to 0. Without the bridge, only the managed lists and the flag are reset.
        if (nativeObj != null)
        {
            nativeObj.Call("clearAllNotificationAlarm", ANDRIOD_REQUEST_CODE);
            nativeObj.Call("clearAllNotificationAlarm");
            ANDRIOD_REQUEST_CODE = 0;
        }

        localCaches.Clear();
        sendCount.Clear();
        sendTime.Clear();
        flag = false;
    }
}
