/*
 * While enabled, updates once per server second with the dragon lair's training job. It shows the
 * elapsed fraction on the slider and the remaining time as text, and hides the slider when there
 * is no lair or no job.
 */
using UnityEngine;
using NewHomeCity;
using UI;
using DB;
using NewHomeCity.DB;

public class NoDragonSlot : MonoBehaviour
{
	public UISlider timer;
	public UILabel timerText;
	public void OnEnable()
	{
		// Refreshes at once on enable, so the slot is correct before the first tick.
		Oscillator.Instance.secondEvent += OnSecond;
		OnSecond(NetServerTime.inst.ServerTimestamp);

	}
	public void OnDisable()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
	}
	public void OnSecond(int serverTime)
	{
		CityManager.BuildingItem combatLab = PlayerData.inst.CityData.GetBuildingFromType("dragon_lair");
		if (combatLab != null)
		{
			JobHandle job = JobManager.Instance.GetJob(combatLab.mTrainingJobID);
			if (job != null)
			{
				if (!timer.gameObject.activeSelf)
				{
					timer.gameObject.SetActive(true);
				}
				// Elapsed over duration. For example, start 100, duration 50 and now 125 give 0.5,
				// with 25 seconds shown as remaining.
				timer.value = (serverTime - job.StartTime()) / (float)job.Duration();
				timerText.text = Utils.FormatTime(job.EndTime() - serverTime);
			}
			else
			{
				timer.gameObject.SetActive(false);
			}
		}
		else
		{
			timer.gameObject.SetActive(false);
		}
	}
}
