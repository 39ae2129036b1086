/*
 * A progress bar for a timed job that switches between speed-up, help and free layouts and offers
 * a cancel confirmation. SetDetails binds it to the job behind a TimerHUDUIItem, stores the cancel
 * and refresh callbacks, and listens for job_complete messages. While running, Update redraws at
 * most every half second and uses the HUD item's speed-up state to choose the layout. Redrawing
 * stops once the job completes or the cancel is confirmed.
 */
using System.Collections;
using UnityEngine;

public class InteractiveTimerBar : MonoBehaviour
{
	public GameObject mHelpRoot;
	public GameObject mSpeedUpRoot;
	public GameObject mFreeRoot;

	public UISprite mHelpBar;
	public UISprite mSpeedUpBar;
	public UISprite mFreeBar;
    public UISprite mHelpBkg;
    public UISprite mSpeedUpBkg;
    public UISprite mFreeBkg;

    public UILabel mHelpDescription;
	public UILabel mSpeedUpDescription;
	public UILabel mFreeDescription;

	public UILabel mHelpTimeLeftValue;
	public UILabel mSpeedUpTimeLeftValue;
	public UILabel mFreeTimeLeftValue;

	public GameObject mCancelTimerPopup;
	public UILabel mCancelTimerTitle;
    public UILabel mCancelTimerDesc;

	TimerHUDUIItem _hudItem;
	JobHandle _jobItem;
	System.Action _onCancelTimer;
	System.Action _onRefresh;
	bool _running;

	float _updateCounter;

	string _actionName = string.Empty;

	public void SetDetails(TimerHUDUIItem jobToWatch, string cancelTitle, string cancelDesc, System.Action onJobCancelled, System.Action onRefresh)
	{
		// Closes any cancel popup left open from a previous binding.
		HidePopup();
		this._hudItem = jobToWatch;
		// The job is looked up once here, and Update keeps using this handle.
		this._jobItem = JobManager.Instance.GetJob(_hudItem.mJobID);
		mCancelTimerTitle.text = Utils.XLAT(cancelTitle);
		mCancelTimerDesc.text = Utils.XLAT(cancelDesc);
		this._onCancelTimer = onJobCancelled;
		this._onRefresh = onRefresh;
		this._running = true;
		this._actionName = cancelTitle;

		// show the bar imediately, instead for waiting 0.5s for Update()
		_updateCounter = 1f;

        // Removing before adding keeps a single handler when SetDetails is called again.
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
	}

	public void HidePopup()
	{
		mCancelTimerPopup.SetActive(false);
	}

	void OnJobCompleted(object data)
	{
		Hashtable result = data as Hashtable;
		int eventType = 0;
		if (result != null && result.ContainsKey("event_type")
			&& int.TryParse(result["event_type"].ToString(), out eventType)
			&& eventType == (int)JobEvent.JOB_TIMER
			&& result.ContainsKey("job_id") && result["job_id"].ToString() == _hudItem.mJobID.ToString())
		{
			// Only the watched job's JOB_TIMER completion stops the bar. _onRefresh must be non-null.
			_running = false;
		    _onRefresh();
		}
	}

    /// <summary>
    /// 0 hides all three layouts; 1 shows speed-up, 2 shows help and 3 shows free; other values
    /// change nothing.
    /// </summary>
    public void SetState(int state)
    {
        switch(state)
        {
            case 0: mFreeRoot.SetActive(false); mHelpRoot.SetActive(false); mSpeedUpRoot.SetActive(false); break;
            case 1: mFreeRoot.SetActive(false); mHelpRoot.SetActive(false); mSpeedUpRoot.SetActive(true); break;
            case 2: mFreeRoot.SetActive(false); mHelpRoot.SetActive(true); mSpeedUpRoot.SetActive(false); break;
            case 3: mFreeRoot.SetActive(true); mHelpRoot.SetActive(false); mSpeedUpRoot.SetActive(false); break;
            default: break;
        }            
    }

	void Update()
	{
		if (!_running) return;

        // Adds the frame time and returns until half a second has built up, then resets the
        // counter.
        if ((_updateCounter += UnityEngine.Time.deltaTime) < 0.5f) return;
        else _updateCounter = 0f;

		int totalTime = _jobItem.Duration();
		int currentTimeLeft = _jobItem.LeftTime();

        // States other than the three listed leave the previous layout and values on screen.
        switch (_hudItem.GetSpeedupState())
        {
            case TimerHUDUIItem.SpeedupTypes.SPEEDUP_SPEEDUP:
                SetState(1);
                // The fill is the elapsed fraction, e.g. 100 s total with 25 s left gives 0.75.
                mSpeedUpBar.fillAmount = (float)(totalTime - currentTimeLeft) / totalTime;
                mSpeedUpTimeLeftValue.text = Utils.ConvertSecsToString(currentTimeLeft);
                mSpeedUpDescription.text = Utils.XLAT(this._actionName);
                break;
            case TimerHUDUIItem.SpeedupTypes.SPEEDUP_HELP:
                SetState(2);
                mHelpBar.fillAmount = (float)(totalTime - currentTimeLeft) / totalTime;
                mHelpTimeLeftValue.text = Utils.ConvertSecsToString(currentTimeLeft);
                mHelpDescription.text = Utils.XLAT(this._actionName);
                break;
            case TimerHUDUIItem.SpeedupTypes.SPEEDUP_FREE:
                SetState(3);
                mFreeBar.fillAmount = (float)(totalTime - currentTimeLeft) / totalTime;
                mFreeTimeLeftValue.text = Utils.ConvertSecsToString(currentTimeLeft);
                mFreeDescription.text = Utils.XLAT(this._actionName);
                break;
        }
	}

	public void OnTimerActionBtnPressed()
	{
		// The HUD item carries out the action itself.
		_hudItem.PushSpeedupBtn();
	}

	public void OnCancelTimerBtnPressed()
	{
		mCancelTimerPopup.SetActive(true);
	}

	public void OnCancelTimerConfirm()
	{
		// Stops redrawing before notifying the owner.
		_running = false;
		mCancelTimerPopup.SetActive(false);
		if (_onCancelTimer != null)
		{
			_onCancelTimer();
		}
	}

	public void OnCancelTimerCancel()
	{
		mCancelTimerPopup.SetActive(false);
	}

	void OnDestroy()
	{
		// Unsubscribes so the message port does not call into a destroyed bar.
		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
	}
}
