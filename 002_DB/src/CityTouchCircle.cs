using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// The circle of buttons around the selected city building. The selection fills TypeList (each
/// building adds its buttons), Open lays the active ones out evenly round the building, starting at
/// the top, and CloseSelf takes them away and empties the list. A tap runs the button's action and
/// closes the circle. It also holds the two speed-up actions of the selected building's running
/// job: with items, or at once with gold.
/// </summary>
public class CityTouchCircle : MonoBehaviour
{
	[Tooltip("Distance of the buttons from the building")]
	public float radius = 160f;

	private static CityTouchCircle _instance;

	private List<CityCircleBtnPara> _typeList = new List<CityCircleBtnPara>();
	private List<GameObject> _buttons = new List<GameObject>();

	public static CityTouchCircle Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CityTouchCircle>();
			}
			if (_instance == null)
			{
				GameObject obj = new GameObject("CityTouchCircle");
				_instance = obj.AddComponent<CityTouchCircle>();
			}
			return _instance;
		}
	}

	public List<CityCircleBtnPara> TypeList
	{
		get
		{
			return _typeList;
		}
	}

	void Awake()
	{
		_instance = this;
		// The button table binds its calls to the HUD and the city of the time: a new circle (after a
		// restart) binds them anew.
		CityCircleBtnCollection.Instance.Create();
	}

	public void Open(Transform target)
	{
		ClearButtons();
		gameObject.SetActive(true);
		transform.position = target.position;
		List<CityCircleBtnPara> active = _typeList.FindAll(p => p.isActive);
		for (int i = 0; i < active.Count; i++)
		{
			float angle = Mathf.PI / 2f - 2f * Mathf.PI * i / active.Count;
			Vector3 position = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
			_buttons.Add(AddButton(active[i], position));
		}
	}

	private GameObject AddButton(CityCircleBtnPara para, Vector3 position)
	{
		// A two-line label (a title over a value) names the button by its title.
		GameObject go = new GameObject(string.IsNullOrEmpty(para.locKey) ? para.spriteName : para.locKey.Split('\n')[0]);
		go.transform.parent = transform;
		go.transform.localPosition = position;
		go.transform.localScale = Vector3.one;
		UISprite icon = go.AddComponent<UISprite>();
		icon.spriteName = para.spriteName;
		if (!string.IsNullOrEmpty(para.locKey))
		{
			GameObject text = new GameObject("Label");
			text.transform.parent = go.transform;
			text.transform.localScale = Vector3.one;
			text.AddComponent<UILabel>().text = Utils.XLAT(para.locKey);
		}
		if (para.attachment != null)
		{
			GameObject attachment = NGUITools.AddChild(go, para.attachment);
			CityTouchCircleBtnAttachment view = attachment.GetComponent<CityTouchCircleBtnAttachment>();
			if (view != null)
			{
				view.SeedData(para.attachmentData);
			}
		}
		if (para.needEffect)
		{
			go.AddComponent<Twinkler>().Twinkle(Twinkler.Mode.LOOP);
		}
		UIButton button = go.AddComponent<UIButton>();
		button.isEnabled = para.enable;
		if (para.ed != null)
		{
			button.onClick.Add(para.ed);
		}
		button.onClick.Add(new EventDelegate(CloseSelf));
		if (para.refreshTime > 0f && para.refreshPara != null)
		{
			StartCoroutine(Refresh(go, para.refreshTime, para.refreshPara));
		}
		return go;
	}

	/// <summary>
	/// After the delay the button gives its place to its replacement, if the circle still shows it.
	/// </summary>
	private IEnumerator Refresh(GameObject old, float delay, CityCircleBtnPara replacement)
	{
		yield return new WaitForSeconds(delay);
		int index = _buttons.IndexOf(old);
		if (index < 0)
		{
			yield break;
		}
		_buttons[index] = AddButton(replacement, old.transform.localPosition);
		Destroy(old);
	}

	public void CloseSelf()
	{
		ClearButtons();
		_typeList.Clear();
		gameObject.SetActive(false);
	}

	private void ClearButtons()
	{
		StopAllCoroutines();
		foreach (GameObject button in _buttons)
		{
			Destroy(button);
		}
		_buttons.Clear();
	}

	public void OnSpeedUpBtnClicked()
	{
		TimerType timerType;
		long jobId = SelectedJob(out timerType);
		if (jobId <= 0)
		{
			return;
		}
		UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter() { jobId = jobId, speedupType = ItemBag.ItemType.speedup, timerType = timerType, tarBC = BuildingController.mSelectedBuildingController });
	}

	/// <summary>
	/// Asks first; a building job's price leaves out the free speed-up time.
	/// </summary>
	public void OnUseGoldSpeedUpBtnClicked()
	{
		TimerType timerType;
		long jobId = SelectedJob(out timerType);
		JobHandle job = JobManager.Instance.GetUnfinishedJob(jobId);
		if (job == null)
		{
			return;
		}
		int leftTime = job.LeftTime();
		int freeTime = timerType == TimerType.TIMER_UPGRADE ? CityManager.inst.GetFreeSpeedUpTime() : 0;
		Hashtable time = new Hashtable();
		time.Add("time", leftTime - freeTime);
		int gold = ItemBag.CalculateCost(time);

		GoldConsumePopup.Parameter param = new GoldConsumePopup.Parameter();
		param.goldNum = gold;
		param.lefttime = leftTime;
		param.freetime = freeTime;
		Dictionary<string, string> desParams = new Dictionary<string, string>();
		desParams.Add("num", gold.ToString());
		param.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", desParams);
		param.confirmButtonClickEvent = () =>
		{
			Hashtable data = new Hashtable();
			data.Add("job_id", job.ServerJobID > 0 ? job.ServerJobID : jobId);
			data.Add("gold", gold);
			RequestManager.inst.SendRequest(PortType.SPEED_UP_BY_GOLD, data, null, true);
		};
		UIManager.inst.OpenPopup("GoldConsumePopup", param);
	}

	/// <summary>
	/// The selected building's running job: its building job, else its training, else the research
	/// when it is the university; 0 when none runs.
	/// </summary>
	private long SelectedJob(out TimerType timerType)
	{
		timerType = TimerType.TIMER_UPGRADE;
		CityManager.BuildingItem item = BuildingController.mSelectedBuildingItem;
		if (item == null)
		{
			return 0;
		}
		if (item.mBuildingJobID > 0 && JobManager.Instance.GetUnfinishedJob(item.mBuildingJobID) != null)
		{
			return item.mBuildingJobID;
		}
		if (item.mTrainingJobID > 0 && JobManager.Instance.GetUnfinishedJob(item.mTrainingJobID) != null)
		{
			timerType = TimerType.TIMER_TRAIN;
			return item.mTrainingJobID;
		}
		if (item.mType == "university" && ResearchManager.inst.CurrentResearch != null)
		{
			timerType = TimerType.TIMER_RESEARCH;
			return ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
		}
		return 0;
	}
}
