/*
 * Tracks city jobs that need a progress bar over a building, and spawns CityTimerbar objects for
 * them. Startup loads the bar prefab and subscribes to job creation, job removal, the per-frame
 * update and city map data creation. It then replays the jobs that already exist. Creation is
 * deferred: a job event only stores a TimerParameter in m_ParamDict, and each city-mode update
 * asks every entry to generate its bars until that succeeds, ticks the bars, and re-sorts panel
 * depths when new bars appeared. Removing a job destroys its bars and drops its entry; Terminate
 * unsubscribes and clears all entries.
 */
using DB;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timer bar manager is set for monitoring the job handle creation and release.
/// When a event is created, create a timer bar.
/// </summary>
public class TimerBarManager
{
    /// <summary>
    /// Private, so the only instance is the one Instance creates lazily on first access.
    /// </summary>
    private TimerBarManager()
    { }

	private static TimerBarManager m_Instance;
	public static TimerBarManager Instance
	{
		get
		{
            if (m_Instance == null)
            {
                m_Instance = new TimerBarManager();
            }
			return m_Instance;
		}
	}

    /// <summary>
    /// Per-job record: the job ID, the timer type and the label passed to each bar, plus the bars
    /// spawned for it. m_TimerList stays null until at least one bar has been spawned, and that
    /// null check is what limits generation to one time.
    /// </summary>
    private class TimerParameter
    {
        private long m_JobID;
        public long jobId
        {
            get
            {
                return m_JobID;
            }
        }
        private TimerType m_Type;
        public TimerType type
        {
            get
            {
                return m_Type;
            }
        }
        private string m_TargetName;
        public string targetName
        {
            get
            {
                return m_TargetName;
            }
        }
        /// <summary>
        /// Null means nothing has been spawned yet; OnUpdate and SortCityTimerBar skip entries
        /// whose list is null.
        /// </summary>
        private List<CityTimerbar> m_TimerList;
        public List<CityTimerbar> timers
        {
            get
            {
                return m_TimerList;
            }
        }

        public TimerParameter() { }

        //当时在设计TimerParameter类的时候，本来想做一个多timer管理类。兼容这个timer可能是从多个transform上发出的timerBar.写的就稍微有些臃肿。请忽略源码中timers等字段，按照Initialize()和Terminate()，去看理解就可以了.

        public void Initialize(long jobId, TimerType type, string targetName)
        {
            m_JobID = jobId;
            m_Type = type;
            m_TargetName = targetName;
        }

        /// <summary>
        /// Create a timer bar for this job once.
        /// TimerBarManager calls this function to create the bar in specified transform.
        /// </summary>
        /// <param name="prefab"></param>
        public bool GenerateTimersOnce(GameObject prefab)
        {
            //!!!!! 重入检查
            if (m_TimerList != null)
            {
                // Bars already exist for this job, so this call reports no new bars and leaves the
                // existing ones alone.
                return false;
            }

            // Wait until all building controllers are created.
            if (!CitadelSystem.inst.AllBuildingCreated)
            {
                // Returning false here keeps the list null, so OnUpdate calls again next frame and
                // retries once the buildings exist.
                return false;
            }

            // Stays false when no mount point is found, for example research with no university.
            // The list then remains null and the next update tries again.
            bool generatedOnce = false;

            List<Transform> mountPoints = GetMountPointList();

            //创建UI timer。UI timer存到 m_TimerList
            foreach (Transform pos in mountPoints)
            {
                // One bar per mount point: a healing job with three hospitals yields three bars,
                // all sharing this job ID. Each bar is spawned under PrefabManager's transform and
                // is handed the building transform through Open.
                GameObject g = PrefabManager.Instance.Spawn(prefab
                    , PrefabManager.Instance.transform
                    , null);

                CityTimerbar ct = g.GetComponent<CityTimerbar>();
                ct.SetDetails(m_JobID, m_TargetName, m_Type, null);
                ct.Open(pos);

                if (m_TimerList == null)
                {
                    m_TimerList = new List<CityTimerbar>();
                }
                m_TimerList.Add(ct);

                generatedOnce = true;
            }

            return generatedOnce;
        }

        /// <summary>
        /// Destroys every spawned bar through PrefabManager; returns at once if generation never
        /// succeeded.
        /// </summary>
        public void Terminate()
        {
            if (m_TimerList == null)
            {
                return;
            }

            foreach (CityTimerbar ct in m_TimerList)
            {
                PrefabManager.Instance.Destroy(ct.gameObject, true);
            }
        }

        /// <summary>
        /// Gets the mount point list. return a transform List, that means the ct in our game may have more than one to display.
        /// </summary>
        /// <returns>The mount point list.</returns>
        private List<Transform> GetMountPointList()
        {
            // A type without a case below gives an empty list, so no bar is spawned for it.
            List<Transform> transformList = new List<Transform>();

            switch (m_Type)
            {
                // Research always uses the single university lookup, whatever the job data holds.
                case TimerType.TIMER_RESEARCH:
                    {
                        var building = CitadelSystem.inst.GetUniversity();
                        if (building != null)
                        {
                            transformList.Add(building.transform);
                        }
                    }
                    break;
                // These three types find their building through the job's own data rather than
                // through a fixed building lookup.
                case TimerType.TIMER_CONSTRUCT:
                case TimerType.TIMER_DESTRUCT:
                case TimerType.TIMER_TRAIN:
                    {
                        var building = GetBuildingFromJobID();
                        if (building != null )
                        {
                            transformList.Add(building.transform);
                        }
                    }
                    break;
                // Healing puts a bar on every hospital, not just one.
                case TimerType.TIMER_HEAL:
                    {
                        var hospitalList = CitadelSystem.inst.GetHospitals();
                        foreach (var hospital in hospitalList)
                        {
                            transformList.Add(hospital.transform);
                        }
                    }
                    break;
                case TimerType.TIMER_FORGE:
                    {
                        var building = CitadelSystem.inst.GetForge();
                        if (building != null)
                        {
                            transformList.Add(building.transform);
                        }
                    }
                    break;
            }

            return transformList;
        }
        /// <summary>
        /// Gets the building from JobID.
        /// </summary>
        /// <returns>The building from JobID.</returns>
        private BuildingController GetBuildingFromJobID()
        {
            BuildingController bc = null;
            // Only unfinished jobs are looked up; a job this call does not return yields null and
            // therefore no mount point.
            JobHandle job = JobManager.Instance.GetUnfinishedJob(m_JobID);
            if (job == null)
            {
                return null;
            }
            // The job data is expected to be a Hashtable holding "building_id". Its string form is
            // parsed as a long, mapped to a BuildingItem, and from there to the scene's
            // BuildingController. Any other data type leaves bc null.
            Hashtable ht = job.Data as Hashtable;
            if (ht != null)
            {
                long buildingId = long.Parse(ht["building_id"].ToString());
                CityManager.BuildingItem buildingItem = CityManager.inst.GetBuildingFromID(buildingId);
                bc = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem);
            }
            return bc;
        }
    }


    /// <summary>
    /// Loaded once in Startup and reused for every bar.
    /// </summary>
    private GameObject m_TimerBarPrefab;
    /// <summary>
    /// One entry per tracked job ID; AddTimerBar ignores a second add for the same ID.
    /// </summary>
    private Dictionary<long, TimerParameter> m_ParamDict = new Dictionary<long, TimerParameter>();

    public void Startup()
    {
        m_TimerBarPrefab = AssetManager.Instance.HandyLoad("Prefab/City/CityTimerbar",null) as GameObject;

        // Listeners are registered before existing jobs are replayed. A job reported by both paths
        // is still stored once, because AddTimerBar checks the key.
        RegisterListeners();

        Dictionary<long, JobHandle> jobHandleDict = JobManager.Instance.GetJobDict();
        Dictionary<long, JobHandle>.Enumerator jobIter = jobHandleDict.GetEnumerator();
        while (jobIter.MoveNext())
        {
            OnJobCreated(jobIter.Current.Key);
        }
    }
    public void Terminate()
    {
        UnregisterListeners();
        RemoveAllTimerBar();
    }

    private void RegisterListeners()
    {
        JobManager.Instance.OnJobCreated += OnJobCreated;
        JobManager.Instance.OnJobRemove += OnJobRemove;
        Oscillator.Instance.updateEvent += OnUpdate;
        DBManager.inst.DB_CityMap.onDataCreated += OnBuildComplete;
    }
    private void UnregisterListeners()
    {
        JobManager.Instance.OnJobCreated -= OnJobCreated;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        Oscillator.Instance.updateEvent -= OnUpdate;
        DBManager.inst.DB_CityMap.onDataCreated -= OnBuildComplete;
    }

    private void OnUpdate(double delta)
    {
        // Bars are generated and ticked only in city mode. In other modes entries simply wait, and
        // their bars are spawned once the game is back in city mode.
        if (GameEngine.Instance == null || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            return;
        }

        // Iterates a copy of the keys rather than the dictionary itself, so the enumeration is not
        // tied to the dictionary while bars are generated and updated.
        List<long> jobIdList = new List<long>(m_ParamDict.Keys);
        bool hasNewCTB = false;
        foreach (long jobId in jobIdList) {
            TimerParameter param = m_ParamDict[jobId];
            bool generateBar = param.GenerateTimersOnce(m_TimerBarPrefab);
            if ( generateBar )
            {
                hasNewCTB = true;
            }
            // Entries that still have no bars (buildings not ready, or no mount point found) are
            // skipped this frame.
            if (param.timers == null) {
                continue;
            }

            // update every cityTimerbar
            foreach (CityTimerbar ctb in param.timers) {
                ctb.OnUpdate(delta);
            }
        }

        // Depths are recomputed only on frames where a new bar appeared, not every frame.
        if (hasNewCTB)
        {
            SortCityTimerBar();
        }
    }

    /// <summary>
    /// Gathers the bars of all jobs and assigns NGUI panel depths by world height. Bars with a
    /// larger y come first and get a lower depth, so bars lower down draw on top. Example: bars at
    /// y 8, 5 and 2 get depths 1, 2 and 3.
    /// </summary>
    public void SortCityTimerBar()
    {
        List<CityTimerbar> ctbList = new List<CityTimerbar>();
        List<long> jobIdList = new List<long>(m_ParamDict.Keys);
        foreach (long jobId in jobIdList)
        {
            TimerParameter param = m_ParamDict[jobId];
            if (param.timers != null)
            {
                ctbList.AddRange(param.timers);
            }
        }

        ctbList.Sort((CityTimerbar t1, CityTimerbar t2) =>
        {
            if (t1.transform.position.y > t2.transform.position.y)
            {
                return (-1);
            }
            else
            {
                return 1;
            }
        });


        // Depth numbering starts at 1, following the sorted order.
        for (int i = 0; i < ctbList.Count; i++)
        {
            ctbList[i].GetComponent<UIPanel>().depth = i + 1;
        }
    }

    /// <summary>
    /// When a job id is created, add some timer bar for this job.
    /// </summary>
    /// <param name="jobId">Job identifier.</param>
    private void OnJobCreated(long jobId)
    {
        // Also called from Startup for jobs that already exist. Only the six job events below
        // create an entry; any other event, or a job that GetJob does not return, is ignored.
        JobHandle job = JobManager.Instance.GetJob(jobId);
        if (job)
        {
            JobEvent jobEvent = job.GetJobEvent();
            if (jobEvent == JobEvent.JOB_BUILDING_CONSTRUCTION)
            {
                // Construction and deconstruction pass an empty target name; the other types pass
                // a fixed label string.
                AddTimerBar(jobId, TimerType.TIMER_CONSTRUCT, string.Empty);
            }
            else if (jobEvent == JobEvent.JOB_BUILDING_DECONSTRUCTION)
            {
                AddTimerBar(jobId, TimerType.TIMER_DESTRUCT, string.Empty);
            }
            else if (jobEvent == JobEvent.JOB_TRAIN_TROOP)
            {
                AddTimerBar(jobId, TimerType.TIMER_TRAIN, "training");
            }
            else if (jobEvent == JobEvent.JOB_HEALING_TROOPS)
            {
                AddTimerBar(jobId, TimerType.TIMER_HEAL, "healing");
            }
            else if (jobEvent == JobEvent.JOB_RESEARCH)
            {
                AddTimerBar(jobId, TimerType.TIMER_RESEARCH, "researching");
            }
            else if (jobEvent == JobEvent.JOB_FORGE)
            {
                AddTimerBar(jobId, TimerType.TIMER_FORGE, "forging");
            }
        }
    }

    /// <summary>
    /// Adds the timer bar.
    /// </summary>
    /// <param name="jobID">Job I.</param>
    /// <param name="timerType">Timer type.</param>
    /// <param name="targetName">Target name.</param>
    private void AddTimerBar(long jobID, TimerType timerType, string targetName)
    {
        // Duplicate IDs are ignored, so the type and name from the first registration stay.
        if (!m_ParamDict.ContainsKey(jobID))
        {
            TimerParameter param = new TimerParameter();
            param.Initialize(jobID, timerType, targetName);
            m_ParamDict.Add(jobID, param);
        }
    }

    /// <summary>
    /// Removes the timer bar.
    /// </summary>
    /// <param name="jobId">Job identifier.</param>
    private void OnJobRemove(long jobId) {
        
        // Removing a job ID that was never tracked has no effect: RemoveTimerBar finds no entry,
        // and Remove does nothing.
        RemoveTimerBar(jobId);
    }

    /// <summary>
    /// Runs whenever city map data is created; only hospitals matter here.
    /// </summary>
    private void OnBuildComplete(CityMapData cityMapData)
    {
        CityManager.BuildingItem buildItem = CityManager.inst.FindBuildingItem(cityMapData.buildingId);            

        if (buildItem.mType == "hospital")
        {
            // A new hospital is a new mount point for the current healing job. Removing and
            // re-adding its entry destroys the old bars and leaves a fresh entry with a null list.
            // The next OnUpdate then spawns bars over every hospital, including the new one.
            JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_HEALING_TROOPS);
            if ( job != null && m_ParamDict.ContainsKey(job.GetJobID()) )
            {
                RemoveTimerBar(job.GetJobID());
                AddTimerBar(job.GetJobID(), TimerType.TIMER_HEAL, "healing");
            }
        }
    }

    private void RemoveTimerBar(long jobId)
    {
        // TryGetValue leaves param null when the ID is absent, so Terminate runs only for tracked
        // jobs.
        TimerParameter param;
        m_ParamDict.TryGetValue(jobId, out param);
        if (param != null)
        {
            param.Terminate();
        }
        m_ParamDict.Remove(jobId);
    }

    private void RemoveAllTimerBar()
    {
        // Terminates each entry while enumerating and clears the dictionary afterward, because
        // clearing inside the loop would invalidate the enumerator.
        Dictionary<long, TimerParameter>.Enumerator in_iter = m_ParamDict.GetEnumerator();
        while (in_iter.MoveNext())
        {
            TimerParameter param = in_iter.Current.Value;
            param.Terminate();
        }
        m_ParamDict.Clear();
    }

}
