using System;

/// <summary>
/// What JobManager hands out for one of its jobs: the job's id, kind, times and data. A handle
/// tests true while its job is still held by the JobManager; once the job is removed it tests
/// false.
/// </summary>
public class JobHandle
{
	private readonly Job m_Job;
	private bool m_Removed;

	public JobHandle(Job job)
	{
		m_Job = job;
	}

	public static implicit operator bool(JobHandle handle)
	{
		return handle != null && !handle.m_Removed;
	}

	/// <summary>Called by JobManager when it drops the job.</summary>
	internal void MarkRemoved()
	{
		m_Removed = true;
	}

	public long GetJobID()
	{
		return m_Job.GetId();
	}

	public JobEvent GetJobEvent()
	{
		return m_Job.GetJobEvent();
	}

	public object Data
	{
		get { return m_Job.Data; }
		set { m_Job.Data = value; }
	}

	/// <summary>Called once when the job's end time has passed on the server's clock.</summary>
	public Action OnFinished
	{
		get { return m_Job.OnFinished; }
		set { m_Job.OnFinished = value; }
	}

	public long ServerJobID
	{
		get { return m_Job.ServerJobID; }
	}

	public bool IsTrueJob
	{
		get { return m_Job.IsTrueJob; }
	}

	public bool IsRealJob
	{
		get { return m_Job.IsRealJob; }
	}

	public int StartTime()
	{
		return m_Job.StartTime();
	}

	public int EndTime()
	{
		return m_Job.EndTime();
	}

	public int Duration()
	{
		return m_Job.Duration();
	}

	/// <summary>Seconds until the end on the server's clock; zero or less once finished.</summary>
	public int LeftTime()
	{
		return m_Job.LeftTime();
	}

	public bool IsFinished()
	{
		return m_Job.IsFinished();
	}

	/// <summary>Gives the job another kind and time window, keeping its id.</summary>
	public void Reset(JobEvent evt, int startTime, int endTime)
	{
		m_Job.Reset(evt, startTime, endTime);
	}
}
