/*
 * Tracks construction and deconstruction jobs, hands each to the normal or additional queue icon,
 * and answers how many builds may run at once. Init must run after the public HUD exists: it
 * caches the extra-queue job, resets the icons, subscribes to job creation and replays jobs that
 * are already running. The extra queue counts only while its job handle exists and has enough time
 * left for the build.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class BuildQueueManager
{
    /// <summary>
    /// One slot each, so PossibleMaxQueue is 2.
    /// </summary>
    private const int MAX_NORMAL_FLUX_QUEUE = 1;
    private const int MAX_ADDITION_FLUX_QUEUE = 1;

    static BuildQueueManager instance = null;
    /// <summary>
    /// Created on first access and then reused.
    /// </summary>
    public static BuildQueueManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BuildQueueManager();
            }
            return instance;
        }
    }

    private JobHandle additonQueueHandle = null;
    private BuildQueueUI buildQueueUI;

    /// <summary>
    /// OnJobCreate treats jobs of this class as the extra queue; a new one replaces the cached
    /// handle.
    /// </summary>
    private JobEvent jobEvent = JobEvent.JOB_ONE_MORE_BUILD_QUEUE;
    
    public void Init()
    {
        additonQueueHandle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_ONE_MORE_BUILD_QUEUE);
        buildQueueUI = UIManager.inst.publicHUD.buildQueueUI;
        buildQueueUI.Init();

        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;

        // Start queue left
        Dictionary<long, JobHandle> dictJob = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_CONSTRUCTION);
        Dictionary<long, JobHandle> dictJob2 = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_DECONSTRUCTION);

        // A null dictionary from either lookup is skipped.
        if (dictJob != null)
        {
            foreach (KeyValuePair<long, JobHandle> kvp in dictJob)
            {
                StartJob(kvp.Value);
            }
        }

        if (dictJob2 != null)
        {
            foreach (KeyValuePair<long, JobHandle> kvp in dictJob2)
            {
                StartJob(kvp.Value);
            }
        }
    }

    public void Dispose()
    {
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
    }

    public int PossibleMaxQueue
    {
        get { return MAX_NORMAL_FLUX_QUEUE + MAX_ADDITION_FLUX_QUEUE; }
    }

    public bool IsBuildQueueFull(double buildTime)
    {
        return IsNormalQueueFull() && IsAdditionQueueFull(buildTime);
    }

    public bool IsNormalQueueFull()
    {
        int buildsInNormalQueue = CityManager.inst.GetBuildingsInNormalFlux();
        return buildsInNormalQueue >= MAX_NORMAL_FLUX_QUEUE;
    }

    public bool IsAdditionQueueFull(double buildTime)
    {
        int buildsInAdditionalQueue = CityManager.inst.GetBuildingsInAdditionlFlux();

        // Full when there is no extra-queue job, its slot is taken, or its remaining time is
        // shorter than the build: 3600 seconds left against a 5000-second build counts as full.
        return (additonQueueHandle == null) ||
                (buildsInAdditionalQueue >= MAX_ADDITION_FLUX_QUEUE) ||
                (additonQueueHandle != null && additonQueueHandle.LeftTime() < buildTime);
    }

    public int AllowedBuildQueue(double buildTime = 0)
    {
        // One normal slot, plus the extra slot only while the extra-queue job has strictly more
        // time left than buildTime; with the default 0, any positive remaining time counts.
        int total = MAX_NORMAL_FLUX_QUEUE;

        total += additonQueueHandle != null && 
                 additonQueueHandle.LeftTime() > buildTime ? MAX_ADDITION_FLUX_QUEUE : 0;

        return total;
    }

    public bool HasAdditionQueue()
    {
        return additonQueueHandle != null && !additonQueueHandle.IsFinished();
    }

    public void GuideJob()
    {
    }

    public void FinishJob()
    {
    }

    public void FocusJob()
    {
    }

    public void GetMoreQueueTime(BuildQueuePopup.Parameter param = null)
    {
        UIManager.inst.OpenPopup("BuildQueue/BuilderRecruitPopup", param);
    }

    public int GetRemainQueueTime()
    {
        // 0 when no extra-queue job is cached.
        return additonQueueHandle != null ? additonQueueHandle.LeftTime() : 0;
    }

    void OnJobCreate(long jobId)
    {
        JobHandle handle = JobManager.Instance.GetJob(jobId);
        if (handle.GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION ||
            handle.GetJobEvent() == JobEvent.JOB_BUILDING_DECONSTRUCTION)
        {
            StartJob(handle);
        }
        else if (handle.GetJobEvent() == jobEvent)
        {
            additonQueueHandle = handle;
        }
    }

    void StartJob(JobHandle handle)
    {
        Hashtable data = handle.Data as Hashtable;
        if(data != null)
        {
            // Data marking the queue as "free" goes to the normal icon and all other data to the
            // additional icon; data that is not a Hashtable is ignored, and a missing "queue" key
            // makes ToString throw on null.
            if(data["queue"].ToString() == "free")
            {
                buildQueueUI.StartNormalJob(handle);
            }
            else
            {
                buildQueueUI.StartAdditionJob(handle);
            }
        }
    }

    void OnJobRemove(long jobId)
    {

    }
}
