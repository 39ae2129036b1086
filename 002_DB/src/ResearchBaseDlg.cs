/*
 * Shows the four research-tree slots and the state of the running research: name, timer, gold
 * speed-up price and a cancel popup. OnShow refreshes and subscribes to research DB changes.
 * OnHide removes that subscription and the per-second handler. Each refresh rebuilds the slot list
 * from scene objects, switches between the researching and idle panels, and lights the slot whose
 * tree matches the current research. The gold price always comes from ItemBag.CalculateCost with
 * the job's remaining seconds under the "time" key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class ResearchBaseDlg : UI.Dialog
{
	/// <summary>
	/// Slot objects are found by this prefix plus an index from 0 to 3.
	/// </summary>
	private const string SLOT_NAME_PREFIX = "ResearchBaseSlot";
	private const int SLOT_COUNT = 4;
	/// <summary>
	/// The list is cleared and refilled on each UpdateSlot, so it holds SLOT_COUNT entries after a
	/// refresh.
	/// </summary>
	private List<ResearchBaseSlot> slots = new List<ResearchBaseSlot>(SLOT_COUNT);
	public GameObject fx;

	//research doing ui
	public GameObject researchingUI;
	//no research doing ui
	public GameObject noneResearchingUI;
	public TimerHUDUIItem timerHUDUIItem;
	public GameObject mCancelBuildPopup;
	public UILabel concelPanelContent;

	public UILabel title;
	public UILabel noresearchDescription;
	public UILabel researchingName;
	public UILabel researchingDescription;
	private TechLevel currentLevel;
	public UILabel speedUpPrice;
	public Color normalColor;
	public UILabel goldSpeedUpLabel;

	public void OnCloseButtonClick() {
		UI.UIManager.inst.CloseDlg();
	}

	private void OnDataChange(long itemID) {
		UpdateUI();
	}

	private void UpdateUI() {
		UpdateSlot();
		UpdateResearchStatus();
	}

	private void InitUI() {
	}

	public void UpdateSlot() {
		noresearchDescription.text = ScriptLocalization.Get("research_description");

		slots.Clear();
		// Slot i gets tree i+1, so slot 0 is tree 1. Its labels use key prefix i. For example, i=0
		// reads "research_tree_city_development_name".
		for (int i = 0; i < SLOT_COUNT; i++) {
			GameObject slotObject = GameObject.Find(SLOT_NAME_PREFIX + i);
			ResearchBaseSlot script = slotObject.GetComponent<ResearchBaseSlot>();
			script.tree = i + 1;
	
			GameObject slotTitle = GameObject.Find(SLOT_NAME_PREFIX + i + "/Title");
			slotTitle.GetComponent<UILabel>().text = ScriptLocalization.Get(ResearchConst.RESEARCH_TREE_KEY_PREFIXS[i] + "name");
			GameObject slotDescrip = GameObject.Find(SLOT_NAME_PREFIX + i + "/Description");
			slotDescrip.GetComponent<UILabel>().text = ScriptLocalization.Get(ResearchConst.RESEARCH_TREE_KEY_PREFIXS[i] + "description");

			slots.Add(script);
			// The guide hint is mounted on the third slot once. Clearing the flag stops later
			// refreshes from mounting it again.
			if (i == 2 && LinkerHub.Instance.NeedGuide) {
                LinkerHub.Instance.MountHint(slots[2].transform, 0, null);
				LinkerHub.Instance.NeedGuide = false;
			}
		}
	}

	public void OnResearchSlotClick(int tree)
	{
		// This needs UpdateSlot to have filled at least three slots, because it reads index 2.
		LinkerHub.Instance.DisposeHint(slots[2].transform);

		ResearchTreeDlg.Parameter p = new ResearchTreeDlg.Parameter();
		p.tree = tree;
		p.keepLastPositon = true;
		UI.UIManager.inst.OpenDlg("Research/ResearchTreeDlg", p);
	}

	private void UpdateResearchStatus() {
		#region TechLevels
		currentLevel = ResearchManager.inst.CurrentResearch;

		// A value of -1 matches no slot tree (slots hold 1 to 4), so no effect is lit while
		// nothing is being researched.
		int activatedSlotTree = -1;
		if (currentLevel == null) {
			researchingUI.SetActive(false);
			noneResearchingUI.SetActive(true);
		} else {
			researchingUI.SetActive(true);
			noneResearchingUI.SetActive(false);

			researchingName.text = currentLevel.Name;
			researchingDescription.text = currentLevel.Desc;
			
			long jobHandleID = ResearchManager.inst.GetJobId(currentLevel);
			JobHandle job = JobManager.Instance.GetJob(jobHandleID);
			// A missing job shows zero time.
			double leftTime = job == null ? 0 : job.LeftTime();
			double totalTime = job == null ? 0 : job.Duration();
			double freeTime = 0;
			
			timerHUDUIItem.gameObject.SetActive(true);
			timerHUDUIItem.mJobID = jobHandleID;
			timerHUDUIItem.mFreeTimeSecs = freeTime;
			timerHUDUIItem.SetDetails("researching", string.Empty, TimerType.TIMER_RESEARCH, leftTime, totalTime, 1, null, null);

			// Removed before subscribing so repeated refreshes keep a single handler.
			Oscillator.Instance.secondEvent -= OnSecondHandler;
			Oscillator.Instance.secondEvent += OnSecondHandler;
			// Calling the handler once fills the timer and price labels without waiting for the
			// first tick.
			OnSecondHandler(0);

			activatedSlotTree = currentLevel.Tech.tree;

			Hashtable ht = new Hashtable();
			JobHandle handle = JobManager.Instance.GetJob(jobHandleID);
			int origintime = handle == null ? 0 : handle.LeftTime();
			
			int time = origintime;
			
			ht.Add("time", time);
			// The price is recomputed from the job's remaining seconds. A missing job counts as 0
			// seconds.
			int cost = ItemBag.CalculateCost(ht);
			
			speedUpPrice.text = cost.ToString();

			// The price turns red when the player's currency is below the cost.
			if(PlayerData.inst.hostPlayer.Currency < cost){
				speedUpPrice.color = Color.red;
			}else{
				speedUpPrice.color = normalColor;
			}
			
		}
		#endregion
		
		mCancelBuildPopup.SetActive(false);

		for (int i = 0; i < slots.Count; i++) {
			// Each slot lights its effect only if its tree equals activatedSlotTree.
			slots[i].UpdateEffect(activatedSlotTree);
		}
		GetComponentInParent<UIPanel>().Refresh();
	}

	/// <summary>
	/// Runs each second while subscribed. The gold label is recomputed every tick because the
	/// remaining time keeps shrinking.
	/// </summary>
	void OnSecondHandler(int timeStamp) {
		this.timerHUDUIItem.OnUpdate(timeStamp);
		if(null != goldSpeedUpLabel && null != currentLevel) {
			long jobHandleID = ResearchManager.inst.GetJobId(currentLevel);
			
			Hashtable ht = new Hashtable();
			JobHandle handle = JobManager.Instance.GetJob(jobHandleID);
			int origintime = handle == null ? 0 : handle.LeftTime();
			
			int time = origintime;
			
			ht.Add("time", time);
			int cost = ItemBag.CalculateCost(ht);
			goldSpeedUpLabel.text = cost.ToString();
		}
	}

	/// <summary>
	/// This assumes a current research whose job exists. With too little gold it shows a tip and
	/// stops; otherwise it goes on to the speed-up request.
	/// </summary>
	public void OnTimerSpeedUpBtnPressed() {
		
		long jobHandleID = ResearchManager.inst.GetJobId(currentLevel);
		
		Hashtable ht = new Hashtable();
		JobHandle handle = JobManager.Instance.GetJob(jobHandleID);
		int origintime = handle.LeftTime();
		
		int time = origintime;
		
		ht.Add("time", time);
		int cost = ItemBag.CalculateCost(ht);
		if(PlayerData.inst.hostPlayer.Currency < cost){
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		
		ConFirmCallBack();
	}

	/// <summary>
	/// The request is sent only when time is left. A successful reply refreshes the whole dialog; a
	/// failure leaves it unchanged.
	/// </summary>
	void ConFirmCallBack(){

		long jobHandleID = ResearchManager.inst.GetJobId(currentLevel);
		JobHandle currentJob=JobManager.Instance.GetJob(jobHandleID);
		
		Hashtable ht = new Hashtable();
		int leftTime = currentJob.LeftTime();

		int time = leftTime - 0;
		if(time > 0){
			ht.Add("time", time);
			int gold = ItemBag.CalculateCost(ht);
			Hashtable postData = new Hashtable();
			postData.Add("job_id", jobHandleID);
			postData.Add("gold", gold);
			
			RequestManager.inst.SendRequest("City:speedUpByGold", postData, (bool ret, object data) => {
				if(ret){
					UpdateUI();
				}
			}, true);
		}



	}

	public void OnCancelTimerBtnPressed()
	{
		mCancelBuildPopup.SetActive(true);
		// The confirmation text names the research and its level, and warns that half the
		// resources come back.
		concelPanelContent.text = string.Format("Do you really want to cancel researching {0} Lv.{1}? \n [ff0000]Only half of resource you spent for it will be returned.", currentLevel.Name, currentLevel.Level);
	}
	public void OnCancelYesPressed(){
		mCancelBuildPopup.SetActive(false);
		CancelResearch();
	}
	/// <summary>
	/// Sends the player's uid, city id and the research's internal id on the cancel port.
	/// </summary>
	private void CancelResearch()
	{
		DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("city_id", cityData.cityId);
		postData.Add("research_id", currentLevel.InternalID);
		HubPort port = MessageHub.inst.GetPortByAction("Research:cancelResearch");
		port.SendRequest(postData, CancelResearchCallback);
	}
	private void CancelResearchCallback(bool ret, object data)
	{
		// The dialog closes whatever the reply says.
		UI.UIManager.inst.CloseDlg();
	}

	
	public void OnCancelNoPressed(){
		mCancelBuildPopup.SetActive(false);
	}
	public void OnCancelClosePressed(){
		mCancelBuildPopup.SetActive(false);
	}
	

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		// Refreshes first, then listens for research data changes. OnHide removes the same
		// handler.
		UpdateUI();
		DB.DBManager.inst.DB_Research.onDataChanged += OnDataChange;
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		timerHUDUIItem.StopAllCoroutines();
		Oscillator.Instance.secondEvent -= OnSecondHandler;
		DB.DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
	}
}
