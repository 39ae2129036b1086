/*
 * Drives the scripted building tutorials: a singleton loads a JSON source of step sequences and
 * named pipelines, reads and writes the player's per-pipeline progress as Base64-encoded JSON, and
 * starts a pipeline when a matching building appears. CheckTrigger is the entry point: for each
 * pipeline it looks up the saved point, and when the building's type and level match, it calls
 * InitTutorial to copy that pipeline into the shared tutorialList, then LoadTutorialData to turn
 * the remaining entries into TutorialData queued on TutorialManager. LoadTutorialData reads
 * tutorialList, so InitTutorial must run first for the same pipeline.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Text;
using DB;

public class NewTutorial
{
    #region static data

    /// <summary>
    /// The D ata path.
    /// </summary>
    const string dataPath = "TextAsset/TutorialData/source";

    public const string Finished = "finished";
    public const string Beginner = "beginner";
    public const string Quest = "Tutorial_quest";        // 筑起巢堡，积极备战
    public const string Military = "Tutorial_military_tent";       // 创建士兵军营
    public const string Hospital = "Tutorial_hospital";       // 创建士兵医疗所
    public const string Newsite = "Tutorial_new_site";       // 占领/兼并新领地
    public const string Embassy = "Tutorial_embassy";       // 结交外交盟友  
    public const string Warrally = "Tutorial_war_rally";       // 集结梅林之盾
    public const string Wishwell = "Tutorial_wish_well";       // 转盘许愿池
    public const string Marketplace = "Tutorial_marketplace";       // 市场部署交易
    public const string JoinAlliance = "Tutorial_join_alliance";
    public const string TalentPoint = "Tutorial_talent_point";       // 3级以上要塞：分配天赋
    public const string DragonSkill = "Tutorial_dragon_skill";       // 分配龙的技能点
    public const string Mail = "Tutorial_mail";
    public const string University = "Tutorial_university";
    public const string Forge = "Tutorial_forge";


    /// <summary>
    /// When set, GetNewRecord returns an empty record and CheckTrigger returns at once.
    /// </summary>
    [DevSetting(null, "General", null)] public static bool skipTutorial = false;

    #endregion

    /// <summary>
    /// Working copy of one pipeline's entry names, refilled by each InitTutorial and read by
    /// LoadTutorialData.
    /// </summary>
    private List<string> tutorialList;
    private TutorialSource _dataSource;

    NewTutorial()
    {
        tutorialList = new List<string>(5);
    }

    static NewTutorial _instance = null;

    /// <summary>
    /// Created lazily; the first access also loads the source, so the data is read before the
    /// instance is handed out.
    /// </summary>
    public static NewTutorial Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NewTutorial();
                _instance.DeserializeSource();
            }

            return _instance;
        }
    }

    #region Pubic Interface

    public TutorialSource DataSource { get{ return _dataSource; } set { _dataSource = value; } }

    /// <summary>
    /// Replaces tutorialList with the pipeline stored under step. An unknown step leaves the list
    /// empty, and a later LoadTutorialData then finds no start and returns.
    /// </summary>
    public void InitTutorial(string step)
    {
        tutorialList.Clear();
        List<string> tutorialPipleline;
        if (DataSource.pipeline.TryGetValue(step, out tutorialPipleline))
        {
            tutorialList.AddRange(tutorialPipleline);
        }
    }

    /// <summary>
    /// Loads the tutorial data.
    /// </summary>
    public void LoadTutorialData(string begin)
    {
        if (Finished == begin) return;

        int count = DataSource.seqData.Count;

        if (count > 0)
        {
            // Only the part before the first '.' is used to find the start: for a point "A.2",
            // bstr[0] is "A". A point with no '.' is used whole.
            string[] bstr = begin.Split(new char[] { '.' });

            //define an empty list for tutorial data
            int pindex = tutorialList.FindIndex(m => m.Contains(bstr[0]));
            // The match is by substring, so the first entry containing that part is the start, and
            // entries before it are skipped.
            if (pindex == -1) return;
            List<TutorialData> alldata = new List<TutorialData>();

            //find the data by matching name
            for (int i = pindex; i < tutorialList.Count; i++)
            {
                // For each entry from the start onward, the first sequence whose name occurs
                // inside the entry supplies its steps, appended in pipeline order. An entry with
                // no such sequence adds nothing.
                TutorialSequence result = DataSource.seqData.Find(seq => tutorialList[i].Contains(seq.name));
                if (result != null)
                {
                    alldata.AddRange(result.tData);
                }
            }
            if (alldata.Count == 0) return;

            // If the first step is already queued, nothing is added, so a repeated trigger does
            // not start it twice. Otherwise the queue is replaced by these steps.
            TutorialData f_result = TutorialManager.Instance.DataQueue.Find(m => m.name == alldata[0].name);
            if (f_result == null)
            {
                TutorialManager.Instance.DataQueue.Clear();
                TutorialManager.Instance.DataQueue.AddRange(alldata);
                TutorialManager.Instance.Startup();
            }
        }
    }

    /// <summary>
    /// Deserialize the source
    /// </summary>
    public void DeserializeSource()
    {
        // A missing asset yields a default TutorialSource, whose pipeline holds only the
        // constructor's test entry and whose sequence list is empty.
        var asset = AssetManager.Instance.HandyLoad(dataPath, null) as TextAsset;

        if (null != asset)
        {
            DataSource = JsonReader.Deserialize<TutorialSource>(asset.text);
        }
        else
        {
            DataSource = new TutorialSource();
        }

        DebugLog();
    }

    /// <summary>
    /// Decodes the record stored on the current user on every call; nothing is cached here. The
    /// stored field is Base64 of JSON text in the platform default encoding, the reverse of
    /// SetTutorialProgress.
    /// </summary>
    public NewTutorialRecord GetNewRecord()
    {
        NewTutorialRecord record = null;
        if (skipTutorial)
        {
            record = new NewTutorialRecord();
            return record;
        }

        UserData userdata = DBManager.inst.DB_User.Get(PlayerData.inst.uid);

        // A null or empty field, or JSON that deserializes to null, yields a fresh record with no
        // progress.
        if (userdata.toturialStep != null && userdata.toturialStep.Length > 0)
        {
            byte[] bytes = Convert.FromBase64String(userdata.toturialStep);
            string str = Encoding.Default.GetString(bytes);
            record = JsonReader.Deserialize<NewTutorialRecord>(str);
        }

        if (record == null)
        {
            record = new NewTutorialRecord();
        }

        return record;
    }

    /// <summary>
    ///Sets the tutorial progress.
    /// </summary>
    /// <param name="record">Record.</param>
    public void SetTutorialProgress(NewTutorialRecord record)
    {
        string str = JsonWriter.Serialize(record);
        byte[] bytes = Encoding.Default.GetBytes(str);
        string encodestr = Convert.ToBase64String(bytes);
        Hashtable hash = new Hashtable();
        hash.Add("tutorial", encodestr);
        HubPort port = MessageHub.inst.GetPortByAction("Player:setTutorial");
        port.SendRequest(hash, null, false);
    }

    /// <summary>
    /// Returns the saved point for step, or the first entry of that pipeline when none is saved.
    /// The fallback indexes DataSource.pipeline directly, so a step missing from the pipeline
    /// throws KeyNotFoundException, and an empty pipeline list throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetRecordPoint(string step)
    {
        string point = null;
        NewTutorialRecord record = NewTutorial.Instance.GetNewRecord();
        bool success = record.currentProcess.TryGetValue(step, out point);
        if (!success)
        {
            point = NewTutorial.Instance.DataSource.pipeline[step][0];
        }

        return point;
    }

    /// <summary>
    /// Each block reads the saved point, skips pipelines marked finished, and starts the one
    /// matching the building's type and level. No two blocks share a type and level pair, so at
    /// most one pipeline starts per call. GetRecordPoint still runs for every listed pipeline, so
    /// each needs a pipeline entry unless progress for it is saved.
    /// </summary>
    public void CheckTrigger(BuildingController bc)
    {
        if (null == bc || bc.mBuildingItem == null || NewTutorial.skipTutorial)
            return;

        string point = GetRecordPoint(NewTutorial.Quest);
        // The quest pipeline also needs exactly two farms: it starts when a level-1 farm is
        // checked and the city holds two farms, but not with one or three.
        if (NewTutorial.Finished != point && "farm" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            var farms = CitadelSystem.inst.GetBuildingsByType("farm");
            if (farms.Count == 2)
            {
                NewTutorial.Instance.InitTutorial(NewTutorial.Quest);
                NewTutorial.Instance.LoadTutorialData(point);
            }
        }

        // quest - military
        point = GetRecordPoint(NewTutorial.Military);
        // Stronghold levels select different pipelines: 2 military, 3 talent points, 4 hospital, 5
        // new site.
        if (NewTutorial.Finished != point && "stronghold" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 2)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Military);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        // quest - hospital
        point = GetRecordPoint(NewTutorial.Hospital);
        if (NewTutorial.Finished != point && "stronghold" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 4)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Hospital);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Newsite);
        if (NewTutorial.Finished != point && "stronghold" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 5)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Newsite);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Embassy);
        if (NewTutorial.Finished != point && "embassy" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Embassy);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Warrally);
        if (NewTutorial.Finished != point && "war_rally" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Warrally);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Wishwell);
        if (NewTutorial.Finished != point && "wish_well" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Wishwell);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Marketplace);
        if (NewTutorial.Finished != point && "marketplace" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Marketplace);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.JoinAlliance);
        // Walls at level 2, not 1, trigger the alliance pipeline.
        if (NewTutorial.Finished != point && "walls" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 2)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.JoinAlliance);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.TalentPoint);
        if (NewTutorial.Finished != point && "stronghold" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 3)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.TalentPoint);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.Mail);
        // A level-1 military_tent starts the mail pipeline; the military pipeline is keyed to the
        // stronghold instead.
        if (NewTutorial.Finished != point && "military_tent" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.Mail);
            NewTutorial.Instance.LoadTutorialData(point);
        }

        point = GetRecordPoint(NewTutorial.University);
        if (NewTutorial.Finished != point && "university" == bc.mBuildingItem.mType && bc.mBuildingItem.mLevel == 1)
        {
            NewTutorial.Instance.InitTutorial(NewTutorial.University);
            NewTutorial.Instance.LoadTutorialData(point);
        }
    }

    #endregion

    #region Debug
    /// <summary>
    /// Empty hook, called at the end of DeserializeSource.
    /// </summary>
    public void DebugLog()
    {
    }

    #endregion
}
