using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The game's timers (building, training, research, healing, marches…), keyed by job id. Jobs come
/// from the server's job table (rows of "job_id", "event_type", "start_time", "end_time" and the
/// job's "data" table) or are made by the client (CreateClientJob, ids from ClientIdCreater).
/// They end on the game's clock: on each second of the Oscillator, a job whose end time has passed
/// on the server's clock has its OnFinished called once and is then removed. OnJobCreated is raised
/// after a job is added, OnJobRemove just before it is dropped, so that listeners can still read it.
/// </summary>
public class JobManager
{
	public const string TABLE_NAME = "job";

	private static JobManager _instance;

	public static JobManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new JobManager();
			}
			return _instance;
		}
	}

	public event Action<long> OnJobCreated;
	public event Action<long> OnJobRemove;

	private Dictionary<long, Job> m_Jobs = new Dictionary<long, Job>();
	private Dictionary<long, JobHandle> m_Handles = new Dictionary<long, JobHandle>();

	private struct Params
	{
		public const string JOB_ID = "job_id";
		public const string EVENT_TYPE = "event_type";
		public const string START_TIME = "start_time";
		public const string END_TIME = "end_time";
		public const string DATA = "data";
	}

	/// <summary>The job of that id, finished or not; null when there is none.</summary>
	public JobHandle GetJob(long jobId)
	{
		JobHandle handle;
		m_Handles.TryGetValue(jobId, out handle);
		return handle;
	}

	/// <summary>The job of that id while it runs; null when there is none or it has finished.</summary>
	public JobHandle GetUnfinishedJob(long jobId)
	{
		JobHandle handle = GetJob(jobId);
		if (handle != null && handle.IsFinished())
		{
			return null;
		}
		return handle;
	}

	/// <summary>Every job, keyed by id (a new dictionary each call).</summary>
	public Dictionary<long, JobHandle> GetJobDict()
	{
		return new Dictionary<long, JobHandle>(m_Handles);
	}

	/// <summary>The jobs of one kind, keyed by id (a new dictionary each call).</summary>
	public Dictionary<long, JobHandle> GetJobDictByClass(JobEvent jobEvent)
	{
		Dictionary<long, JobHandle> result = new Dictionary<long, JobHandle>();
		foreach (KeyValuePair<long, Job> pair in m_Jobs)
		{
			if (pair.Value.GetJobEvent() == jobEvent)
			{
				result.Add(pair.Key, m_Handles[pair.Key]);
			}
		}
		return result;
	}

	/// <summary>A job of that kind, for the kinds that run one at a time; null when there is none.</summary>
	public JobHandle GetSingleJobByClass(JobEvent jobEvent)
	{
		foreach (KeyValuePair<long, Job> pair in m_Jobs)
		{
			if (pair.Value.GetJobEvent() == jobEvent)
			{
				return m_Handles[pair.Key];
			}
		}
		return null;
	}

	/// <summary>
	/// A job the client times by itself, from startTime to endTime (server seconds), with the data
	/// its timers read and the call made when it ends. Returns the new job's id.
	/// </summary>
	public long CreateClientJob(JobEvent jobEvent, int startTime, int endTime, object data, Action onFinished)
	{
		long jobId = ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EVENT);
		Job job = new Job();
		job.Reset(jobEvent, startTime, endTime, onFinished, jobId);
		job.ByClient = true;
		job.Data = data;
		AddJob(jobId, job);
		return jobId;
	}

	/// <summary>Drops the job of that id (OnJobRemove is raised first); an unknown id is ignored.</summary>
	public void RemoveJob(long jobId)
	{
		Job job;
		if (!m_Jobs.TryGetValue(jobId, out job))
		{
			return;
		}
		if (OnJobRemove != null)
		{
			OnJobRemove(jobId);
		}
		// A listener may have removed it meanwhile.
		if (m_Jobs.Remove(jobId))
		{
			m_Handles[jobId].MarkRemoved();
			m_Handles.Remove(jobId);
			job.Dispose();
		}
	}

	/// <summary>
	/// Rows of the server's job table, one row or a list: a new job id adds a job, a known one takes
	/// the row's kind, times and data (for example a new end time after a speed-up).
	/// </summary>
	public void UpdateServerJobData(object orgData, long updateTime)
	{
		ArrayList rows = orgData as ArrayList;
		if (rows == null)
		{
			UpdateServerJob(orgData as Hashtable);
			return;
		}
		for (int i = 0; i < rows.Count; i++)
		{
			UpdateServerJob(rows[i] as Hashtable);
		}
	}

	private void UpdateServerJob(Hashtable row)
	{
		long jobId = 0;
		if (row == null || !DatabaseTools.UpdateData(row, Params.JOB_ID, ref jobId) || jobId == 0)
		{
			return;
		}
		Job job;
		bool known = m_Jobs.TryGetValue(jobId, out job);
		int eventType = known ? (int)job.GetJobEvent() : 0;
		int startTime = known ? job.StartTime() : 0;
		int endTime = known ? job.EndTime() : 0;
		DatabaseTools.UpdateData(row, Params.EVENT_TYPE, ref eventType);
		DatabaseTools.UpdateData(row, Params.START_TIME, ref startTime);
		DatabaseTools.UpdateData(row, Params.END_TIME, ref endTime);
		if (!known)
		{
			job = new Job();
			job.Reset((JobEvent)eventType, startTime, endTime, null, jobId);
			job.ServerJobID = jobId;
		}
		else
		{
			job.Reset((JobEvent)eventType, startTime, endTime);
		}
		if (row.ContainsKey(Params.DATA))
		{
			job.Data = row[Params.DATA];
		}
		if (!known)
		{
			AddJob(jobId, job);
		}
	}

	/// <summary>Rows of the server's job table to drop, one row or a list, each holding "job_id".</summary>
	public void RemoveServerJobData(object orgData)
	{
		ArrayList rows = orgData as ArrayList;
		if (rows == null)
		{
			RemoveServerJob(orgData as Hashtable);
			return;
		}
		for (int i = 0; i < rows.Count; i++)
		{
			RemoveServerJob(rows[i] as Hashtable);
		}
	}

	private void RemoveServerJob(Hashtable row)
	{
		long jobId = 0;
		if (row != null && DatabaseTools.UpdateData(row, Params.JOB_ID, ref jobId))
		{
			RemoveJob(jobId);
		}
	}

	/// <summary>Drops every job without raising OnJobRemove, and every listener, for a restart.</summary>
	public void Dispose()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
		foreach (KeyValuePair<long, Job> pair in m_Jobs)
		{
			m_Handles[pair.Key].MarkRemoved();
			pair.Value.Dispose();
		}
		m_Jobs.Clear();
		m_Handles.Clear();
		OnJobCreated = null;
		OnJobRemove = null;
	}

	private void AddJob(long jobId, Job job)
	{
		m_Jobs[jobId] = job;
		m_Handles[jobId] = new JobHandle(job);
		// Listening again on each new job keeps the clock's call after the Oscillator dropped its
		// listeners (as a restart does); -= first so it is never listed twice.
		Oscillator.Instance.secondEvent -= OnSecond;
		Oscillator.Instance.secondEvent += OnSecond;
		if (OnJobCreated != null)
		{
			OnJobCreated(jobId);
		}
	}

	/// <summary>Ends the jobs whose time is up: their OnFinished first, then removal.</summary>
	private void OnSecond(int serverTime)
	{
		List<long> finished = null;
		foreach (KeyValuePair<long, Job> pair in m_Jobs)
		{
			if (pair.Value.IsFinished())
			{
				if (finished == null)
				{
					finished = new List<long>();
				}
				finished.Add(pair.Key);
			}
		}
		if (finished == null)
		{
			return;
		}
		for (int i = 0; i < finished.Count; i++)
		{
			Job job;
			// An earlier job's OnFinished may have removed or reset this one.
			if (!m_Jobs.TryGetValue(finished[i], out job) || !job.IsFinished())
			{
				continue;
			}
			if (job.OnFinished != null)
			{
				job.OnFinished();
			}
			// Unless OnFinished removed the job or gave it a new time window.
			if (m_Jobs.ContainsKey(finished[i]) && job.IsFinished())
			{
				RemoveJob(finished[i]);
			}
		}
	}
}
