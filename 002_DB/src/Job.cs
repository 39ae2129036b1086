/*
 * Holds one timed job: its event, start and end timestamps, completion callback and attached data.
 * Remaining time is measured against the server clock. The Reset overloads let an instance be
 * reused. Dispose clears the times, server id, data and callback but keeps the event and id.
 */
using System;
using System.Collections;

/// <summary>
/// A job contain a event that should do after a certain time.
/// </summary>
public class Job
{
    private JobEvent m_Event;
    private int m_StartTime;
    private int m_EndTime;
    private int m_CurrentTime;

    public Action OnFinished;
    public object Data;

    private long m_Id;

    public bool ByClient; // is created by client side, try not to use this

    private long m_ServerJobId;
    public long ServerJobID
    {
        get
        {
            return m_ServerJobId;
        }
        set
        {
            m_ServerJobId = value;
        }
    }

    /// <summary>
    /// ByClient and the server id together put a job into one of three kinds. With ByClient false
    /// it is a true job whatever the server id. With ByClient true, an id of 0 makes it fake and an
    /// id such as 42 makes it real.
    /// </summary>
    public bool IsTrueJob             { get { return !ByClient; } }
    public bool IsFakeJob             { get { return ByClient && m_ServerJobId == 0; } }
    public bool IsRealJob             { get { return ByClient && m_ServerJobId != 0; } }

    public override string ToString()
    {
        return string.Format("[Job ID={0}] Event={1}, TimeLeft={2}", m_Id, m_Event.ToString(), this.LeftTime());
    }

    public void Reset(JobEvent evt, int startTime, int endTime, Action callback, long id)
    {
        m_Event = evt;
        m_StartTime = startTime;
        m_EndTime = endTime;
        this.OnFinished = callback;
        m_Id = id;
    }

    public void Reset(int startTime, int endTime)
    {
        // Non-positive values keep the current time. For example, Reset(0, 500) changes only the
        // end time.
        m_StartTime = startTime > 0 ? startTime : this.m_StartTime;
        m_EndTime = endTime > 0 ? endTime : this.m_EndTime;
    }

    public void Reset(JobEvent evt, int startTime, int endTime)
    {
        this.m_Event = evt;
        this.m_StartTime = startTime;
        this.m_EndTime = endTime;
    }


    public void Update(int timestamp)
    {
        this.m_CurrentTime = timestamp;
    }

    public long GetId()
    {
        return m_Id;
    }

    public bool IsFinished()
    {
        return LeftTime() <= 0;
    }

    public void Dispose()
    {
        this.m_StartTime = 0;
        this.m_EndTime = 0;
        this.m_ServerJobId = 0;
        this.Data = null;
        this.OnFinished = null;
    }


    public JobEvent GetJobEvent()
    {
        return m_Event;
    }

    /// <summary>
    /// This moves the end time earlier by dt and returns false once the job has finished. For
    /// example, with end 1000, server time 900 and dt 30, the end becomes 970 and 70 remains.
    /// </summary>
    public bool Speedup(int dt)
    {
        if (!IsFinished())
        {
            m_EndTime -= dt;
            return true;
        }
        return false;
    }

    public int StartTime()
    {
        return m_StartTime;
    }

    public int EndTime()
    {
        return m_EndTime;
    }

    public int Duration()
    {
        return m_EndTime - m_StartTime;
    }

    public int LeftTime()
    {
        // The result goes negative once the end has passed, which IsFinished treats as finished.
        return m_EndTime - NetServerTime.inst.ServerTimestamp;
    }

    public bool IsHelped()
    {
        bool value = false;
        if (Data != null)
        {
            // Data that is not a Hashtable, a missing "helped" key, or a value whose string form
            // fails to parse all yield false.
            Hashtable ht = Data as Hashtable;
            if (ht != null && ht.Contains("helped"))
            {
                bool.TryParse(ht["helped"].ToString(), out value);
            }
        }
        return value;
    }
}
