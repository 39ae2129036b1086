using UnityEngine;

public partial class TimerRenderer
{
	/// <summary>
	/// The bar's colour for a march job, by what the march does: red on the way to a fight, blue for
	/// help (trade, reinforce), green coming home or gathering. False for other jobs: the bar keeps
	/// its colour.
	/// </summary>
	private static bool GetTimerColor(JobHandle job, out Color color)
	{
		color = Color.white;
		switch (job.GetJobEvent())
		{
			case JobEvent.JOB_PVP_MARCHING:
				DB.MarchData marchData = (job.Data as System.Collections.Hashtable)["marchData"] as DB.MarchData;
				bool help = marchData.type == DB.MarchData.MarchType.trade || marchData.type == DB.MarchData.MarchType.reinforce;
				color = help ? Color.blue : Color.red;
				return true;
			case JobEvent.JOB_PVP_RETURNING:
			case JobEvent.JOB_PVP_GATHERING:
				color = Color.green;
				return true;
		}
		return false;
	}
}
