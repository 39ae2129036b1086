/*
 * Shows PVP job timers in a collapsible HUD list. InitTimerHud adds a TimerRenderer for every
 * existing job that CanDisplay accepts, then subscribes to job creation, job removal, the
 * per-frame update and alliance leave; Dispose removes those subscriptions. Each timer is held
 * both in m_TimerDict, for lookup by job ID, and in m_TimerList, for display order. UpdateUI shows
 * every timer when expanded, or only the first two plus a "more" label when collapsed. It then
 * repositions the table and resizes the background to fit.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class TimerHUD : Hud
{
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private GameObject m_TimerRoot;
    [SerializeField]
    private GameObject m_ButtonRoot;
    [SerializeField]
    private UISprite m_Background;
    [SerializeField]
    private UIButton m_ExpandButton;
    [SerializeField]
    private UIButton m_CollapseButton;
    [SerializeField]
    private UILabel m_MoreLabel;
    [SerializeField]
    private UITable m_Table;

    /// <summary>
    /// AddTimer and RemoveTimer update both collections together, so they hold the same timers.
    /// </summary>
    private Dictionary<long, TimerRenderer> m_TimerDict = new Dictionary<long, TimerRenderer>();
    private List<TimerRenderer> m_TimerList = new List<TimerRenderer>();
    /// <summary>
    /// Starts collapsed, and UpdateUI forces it back to collapsed whenever two or fewer timers
    /// remain.
    /// </summary>
    private bool m_Collapsed = true;

    public bool Display
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    private string MORE_FORMAT = string.Empty;

    private void Start()
    {
        // Localized format string for the "more" label; the number of hidden timers is its
        // argument.
        MORE_FORMAT = ScriptLocalization.Get("march_tab_view_more", false);

        UpdateUI();
    }

    private void OnJobCreated(long jobId)
    {
        AddTimer(jobId);
    }

    private void OnJobRemove(long jobId)
    {
        RemoveTimer(jobId);
    }

    /// <summary>
    /// On leaving an alliance, timers for jobs waiting on a rally are removed. IDs are collected
    /// first and removed in a second pass, because RemoveTimer changes m_TimerList.
    /// </summary>
    private void OnLeave()
    {
        var removeList = new List<long>();
        for (int i = 0, count = m_TimerList.Count; i < count; i++)
        {
            TimerRenderer timer = m_TimerList[i];
            if (CanRemove(timer.Job)) removeList.Add(timer.Job.GetJobID());
        }
        for (int i = 0, count = removeList.Count; i < count; i++)
        {
            RemoveTimer(removeList[i]);
        }
    }

    public void InitTimerHud()
    {
        Dictionary<long, JobHandle> jobHandleDict = JobManager.Instance.GetJobDict();
        Dictionary<long, JobHandle>.Enumerator jobIter = jobHandleDict.GetEnumerator();
        while (jobIter.MoveNext())
        {
            AddTimer(jobIter.Current.Key);
        }

        // Existing jobs are added before subscribing; AddTimer skips any ID that is already
        // present.
        Oscillator.Instance.updateEvent += OnUpdate;
        JobManager.Instance.OnJobCreated += OnJobCreated;
        JobManager.Instance.OnJobRemove += OnJobRemove;
        AllianceManager.Instance.onLeave += OnLeave;
    }

    public void Dispose()
    {
        Oscillator.Instance.updateEvent -= OnUpdate;
        JobManager.Instance.OnJobCreated -= OnJobCreated;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        AllianceManager.Instance.onLeave -= OnLeave;
    }

    public void AddTimer(long jobId)
    {
        // Ignores job IDs that already have a timer, and jobs that CanDisplay rejects.
        if (m_TimerDict.ContainsKey(jobId)) return;

        JobHandle job = JobManager.Instance.GetJob(jobId);
        if (CanDisplay(job))
        {
            GameObject timerObj = Instantiate(m_ItemPrefab) as GameObject;
            timerObj.SetActive(true);
            // Parented to the table with an identity local transform; the table repositions it
            // afterward.
            timerObj.transform.parent = m_Table.transform;
            timerObj.transform.localPosition = Vector3.zero;
            timerObj.transform.localRotation = Quaternion.identity;
            timerObj.transform.localScale = Vector3.one;
            
            TimerRenderer timer = timerObj.GetComponent<TimerRenderer>();
            timer.SetData(job);
            m_TimerDict.Add(jobId, timer);
            m_TimerList.Add(timer);
            UpdateUI();
        }
    }

    public void RemoveTimer(long jobId)
    {
        TimerRenderer timer;
        if (m_TimerDict.TryGetValue(jobId, out timer))
        {
            m_TimerList.Remove(timer);
            m_TimerDict.Remove(jobId);
            // Deactivated and detached before Destroy, because Unity destroys the object only at
            // the end of the frame. Without this it would still be counted by the table reposition
            // and background bounds that UpdateUI triggers.
            timer.gameObject.SetActive(false);
            timer.transform.parent = null;
            Destroy(timer.gameObject);

            UpdateUI();
        }
    }

    private static Type[] EMPTY_PARAMS = new Type[0];
    private static object[] EMPTY_ARGS = new object[0];

    private void UpdateUI()
    {
        int count = m_TimerList.Count;
        // The whole timer area is hidden when there are no timers.
        m_TimerRoot.SetActive(!(count == 0));

        // More than two timers shows the expand and collapse buttons; with five timers the label
        // receives 3.
        if (count > 2)
        {
            m_ButtonRoot.SetActive(true);
            m_MoreLabel.text = string.Format(MORE_FORMAT, count - 2);
        }
        else
        {
            m_ButtonRoot.SetActive(false);
            m_Collapsed = true;
        }

        for (int i = 0; i < count; i++)
        {
            m_TimerList[i].gameObject.SetActive(true);
        }

        // Collapsed keeps indices 0 and 1 visible and hides the rest; with five timers, items 2 to
        // 4 are hidden.
        if (m_Collapsed)
        {
            for (int i = 2; i < count; i++)
            {
                m_TimerList[i].gameObject.SetActive(false);
            }
        }

        m_ExpandButton.gameObject.SetActive(m_Collapsed);
        m_CollapseButton.gameObject.SetActive(!m_Collapsed);
        Reposition();
    }

    private void Reposition()
    {
        // The table repositions on its own schedule, and OnReposition then runs, so the background
        // is sized after the children are laid out.
        m_Table.onReposition = OnReposition;
        m_Table.repositionNow = true;
    }

    private void OnReposition()
    {
        // The background takes the size of the table's widget bounds, and its collider is resized
        // to match.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_Table.transform);
        m_Background.width = (int)bounds.size.x;
        m_Background.height = (int)bounds.size.y;
        m_Background.ResizeCollider();

        // Turning the button root off and back on keeps its visibility unchanged but reruns its
        // disable and enable handling after the layout change.
        var active = m_ButtonRoot.activeSelf;
        m_ButtonRoot.SetActive(false);
        m_ButtonRoot.SetActive(active);
    }

    public void OnExpand()
    {
        m_Collapsed = false;
        UpdateUI();
    }

    public void OnCollapse()
    {
        m_Collapsed = true;
        UpdateUI();
    }

    private void OnUpdate(double dt)
    {
        for (int i = 0, count = m_TimerList.Count; i < count; i++)
        {
            TimerRenderer timer = m_TimerList[i];
            // Each renderer receives the current server timestamp, not the frame delta.
            timer.OnUpdate(NetServerTime.inst.ServerTimestamp);
        }
    }

    /// <summary>
    /// Only the PVP events listed below get a timer; a null job or any other event does not.
    /// </summary>
    private static bool CanDisplay(JobHandle job)
    {
        if (job)
        {
            switch (job.GetJobEvent())
            {
                case JobEvent.JOB_PVP_MARCHING:
                case JobEvent.JOB_PVP_WAIT_RALLY:
                case JobEvent.JOB_PVP_RETURNING:
                case JobEvent.JOB_PVP_GATHERING:
                case JobEvent.JOB_PVP_ENCAMPING:
                case JobEvent.JOB_PVP_HODING_WONDER:
                case JobEvent.JOB_PVP_REINFORCING:
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                    return true;
            }
        }
        return false;
    }

    private static bool CanRemove(JobHandle job)
    {
        if (job)
        {
            var evt = job.GetJobEvent();
            // True only for a non-null job whose event is JOB_PVP_WAIT_RALLY.
            if (evt == JobEvent.JOB_PVP_WAIT_RALLY) return true;
        }
        return false;
    }
}
