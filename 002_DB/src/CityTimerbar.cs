using UnityEngine;
using UI;

/// <summary>
/// The bar over a city building while one of its jobs runs: the time left and the progress. A
/// building job that the free speed-up time covers offers the free finish instead of the speed-up.
/// </summary>
public class CityTimerbar : MonoBehaviour
{
	public UILabel timeLabel;
	public UIProgressBar progress;
	public UIButton freeButton;
	public UIButton speedUpButton;

	private long _jobId;
	private TimerType _type;

	public void SetDetails(long jobId, string targetName, TimerType type, object userData)
	{
		_jobId = jobId;
		_type = type;
	}

	/// <summary>
	/// The bar hangs on its mount, so the building finds it among its children.
	/// </summary>
	public void Open(Transform mount)
	{
		transform.parent = mount;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		Refresh();
	}

	public void OnUpdate(double delta)
	{
		Refresh();
	}

	private void Refresh()
	{
		JobHandle job = JobManager.Instance.GetJob(_jobId);
		if (job == null)
		{
			return;
		}
		int left = job.LeftTime();
		int duration = job.Duration();
		timeLabel.text = Utils.FormatTime(left);
		progress.value = duration <= 0 ? 1f : 1f - (float)left / duration;
		bool free = IsFree(left);
		freeButton.gameObject.SetActive(free);
		speedUpButton.gameObject.SetActive(!free);
	}

	private bool IsFree(int left)
	{
		return (_type == TimerType.TIMER_CONSTRUCT || _type == TimerType.TIMER_UPGRADE || _type == TimerType.TIMER_DESTRUCT)
			&& left <= CityManager.inst.GetFreeSpeedUpTime();
	}

	/// <summary>
	/// The job that the free speed-up can finish now, or 0 when it cannot.
	/// </summary>
	public long FreeEndBuild()
	{
		JobHandle job = JobManager.Instance.GetUnfinishedJob(_jobId);
		if (job == null || !IsFree(job.LeftTime()))
		{
			return 0;
		}
		return _jobId;
	}

	public void OnFreeBtnPressed()
	{
		long jobId = FreeEndBuild();
		if (jobId != 0)
		{
			ItemBag.Instance.UseFreeSpeedup(jobId, null);
		}
	}

	public void OnSpeedUpBtnPressed()
	{
		UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter() { jobId = _jobId, speedupType = ItemBag.ItemType.speedup, timerType = _type });
	}
}
