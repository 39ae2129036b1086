/*
 * Checks the shared game core without a server. JobManager runs jobs to their end times as
 * PlayerLoop advances the clock that NetServerTime sets, and it raises its created and removed
 * events along the way. Utils turns seconds and numbers into display text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shared game core: job timers, number and time formats.
[Collection("PlayerLoop")]
public class CoreTests
{
	[Fact]
	public void ServerJobFinishesOnTheClockAndRaisesItsEvents()
	{
		NetServerTime.inst.SetServerTime(2000000);
		List<string> events = new List<string>();
		System.Action<long> created = id => events.Add("created " + id);
		// Listeners of the removal can still read the job.
		System.Action<long> removed = id => events.Add("removed " + id + " " + JobManager.Instance.GetJob(id).GetJobEvent());
		JobManager.Instance.OnJobCreated += created;
		JobManager.Instance.OnJobRemove += removed;

		JobManager.Instance.UpdateServerJobData(Utils.Json2Object(
			"[{\"job_id\":7001,\"event_type\":30,\"start_time\":1999990,\"end_time\":2000003,\"data\":{\"building_id\":12}}]", true), 1);
		JobHandle job = JobManager.Instance.GetJob(7001);
		bool clientFinished = false;
		long clientId = JobManager.Instance.CreateClientJob(JobEvent.JOB_PVP_MARCHING, 2000000, 2000002, null, () => clientFinished = true);

		Assert.Equal(JobEvent.JOB_BUILDING_CONSTRUCTION, job.GetJobEvent());
		// LeftTime is end minus now, 2000003 - 2000000 = 3, and Duration is end minus start,
		// 2000003 - 1999990 = 13.
		Assert.Equal(3, job.LeftTime());
		Assert.Equal(13, job.Duration());
		Assert.Equal(12, (job.Data as Hashtable)["building_id"]);
		Assert.Same(job, JobManager.Instance.GetUnfinishedJob(7001));

		// After 2.5 seconds the clock is past the client job's end at 2000002 but not the server
		// job's end at 2000003. So only the client job finishes, and the handle still tests true.
		PlayerLoop.Run(2.5f);
		Assert.True(clientFinished);
		Assert.Null(JobManager.Instance.GetJob(clientId));
		Assert.True(job);

		PlayerLoop.Run(1f);
		JobManager.Instance.OnJobCreated -= created;
		JobManager.Instance.OnJobRemove -= removed;
		Assert.False(job);
		Assert.Null(JobManager.Instance.GetJob(7001));
		// Each removal event fires while its job is still held, which is why the listener's GetJob
		// call reads the job's event.
		Assert.Equal(new[] { "created 7001", "created " + clientId, "removed " + clientId + " JOB_PVP_MARCHING",
			"removed 7001 JOB_BUILDING_CONSTRUCTION" }, events);
	}

	[Fact]
	public void TimesAndNumbersAreFormatted()
	{
		Assert.Equal("01:02:05", Utils.FormatTime(3725));
		// 90061 seconds is one day (86400) plus 3661, that is 1:01:01. With the true flag the day
		// folds into the hours, giving 25.
		Assert.Equal("1d 01:01:01", Utils.FormatTime(90061));
		Assert.Equal("25:01:01", Utils.FormatTime(90061, true));
		Assert.Equal("00:00:00", Utils.FormatTime(-5, false));
		Assert.Equal("1h 2m 5s", Utils.FormatTime1(3725));
		Assert.Equal("2h 30m", Utils.ConvertSecsToString(9000));
		// 9000 seconds is exactly 2h 30m, so the zero seconds are left out. 45.2 rounds up to 46s.
		Assert.Equal("46s", Utils.ConvertSecsToString(45.2));

		Assert.Equal("1,234,567", Utils.FormatThousands("1234567"));
		Assert.Equal("-1,234.5", Utils.FormatThousands("-1234.5"));
		Assert.Equal("n/a", Utils.FormatThousands("n/a"));
		Assert.Equal("999", Utils.FormatShortThousands(999));
		// 999999 is cut to 999.9K, not rounded up, and the whole 2000000 drops its decimal.
		Assert.Equal("999.9K", Utils.FormatShortThousands(999999));
		Assert.Equal("2M", Utils.FormatShortThousands(2000000));
		Assert.Equal("IV", Utils.GetRomaNumeralsBelowTen(4));
	}
}
