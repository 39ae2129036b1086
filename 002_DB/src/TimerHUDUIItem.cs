/*
 * Drives one HUD timer row for a job. SetDetails stores the timing and display settings, clears
 * the bar and labels, and sets _ready. After that, each OnUpdate call looks up the job named by
 * mJobID in JobManager and picks which of the free, help or speed-up bars to show. It then redraws
 * the fill and clock, and every second tick fades the description between the target name and the
 * action name. The button handlers act on whichever bar is active, so GetSpeedupState reads the
 * bars' activeSelf rather than a stored flag. SetDetails does not assign mJobID; it must be set
 * before ticking starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class TimerHUDUIItem : MonoBehaviour
{
    /// <summary>
    /// The action offered by the visible bar. GetSpeedupState derives it from which bar GameObject
    /// is active.
    /// </summary>
    public enum SpeedupTypes
    {
        SPEEDUP_NONE,
        SPEEDUP_FREE,
        SPEEDUP_HELP,
        SPEEDUP_SPEEDUP,
    }

    /// <summary>
    /// Callback shape shared by the name-refresh updater, the per-tick frameUpdater, and the
    /// onFinished and onCancelled hooks.
    /// </summary>
    public delegate void UpdateTimerHUDUIItem(TimerHUDUIItem timerItem);

    public UILabel mTimeLabel;
    public UILabel mSpeedUpDescription;
    public UILabel mHelpDescription;
    public UILabel mFreeDescription;
    public UISprite mIcon;
    /// <summary>
    /// OnUpdate reassigns this to the UISprite of whichever bar it activates. The fallback fill
    /// width and GetSpriteData's filler name therefore follow the visible bar.
    /// </summary>
    public UISprite mTimerBar;
    public UIProgressBar mProgressBar;
    public GameObject mSpeedUpBar;
    public GameObject mHelpBar;
    public GameObject mFreeBar;
    public string mIPAddrLink = string.Empty;           // Hyper link on the timer, clicked to pull up the building card, etc.
    public string mTargetName = string.Empty;           // Target identifier, could be building, could be research, etc.
    public string mActionName = string.Empty;           // Show building, upgrading, etc
    public TimerType mTimerType = TimerType.TIMER_CONSTRUCT;
    /// <summary>
    /// Stays -1 until assigned. A lookup that finds no job makes OnUpdate treat the time remaining
    /// as 0.
    /// </summary>
    public long mJobID = -1;

    /// <summary>
    /// OnUpdate decrements this by one per tick and clamps it at 0. It is independent of the job's
    /// own LeftTime.
    /// </summary>
    public double mRealtimeRemaining = 0;               // Realtime seconds remain
    public double mSecondsRemaining = 0;                // Seconds remain
    public double mTotalSeconds = 0;                    // Total seconds for the duration of the job.
    public int mTargetLevel = 0;
    /// <summary>
    /// Tick counter for the message swap. SetDetails seeds it with 2, so the first OnUpdate pushes
    /// it to 3 and swaps at once.
    /// </summary>
    float _displayTimer = 0;
    /// <summary>
    /// SetDetails only ever sets this to false. Once a non-building timer type has been applied,
    /// the instance keeps false.
    /// </summary>
    public bool mFreeTimeAllowed = true;                // Some timers should never have free time, such as march timer
    bool _showAction = false;                           // Show action on the second refresh
    bool _ready = false;                                // Don't update the hud untile the details are set
    UpdateTimerHUDUIItem _updater = null;
    public UpdateTimerHUDUIItem frameUpdater;
    public UpdateTimerHUDUIItem onFinished;
    public UpdateTimerHUDUIItem onCancelled;
    [SerializeField]
    public float totalProgressWidth = 766;

    /// <summary>
    /// Below this many seconds remaining, the free bar replaces help or speed-up. It is refreshed
    /// in SetDetails and in every OnUpdate, so a changed SPEEDUP_TIME effect applies on the next
    /// tick.
    /// </summary>
    public double mFreeTimeSecs;
    /// <summary>
    /// When true, progress shows the remaining fraction instead of the elapsed fraction, and
    /// speedUpBt is disabled.
    /// </summary>
    bool isShowRemain = false;

    /// <summary>
    /// Assigns every field before setting _ready at the end, so OnUpdate never runs against a
    /// half-set item. mRealtimeRemaining and mSecondsRemaining both start at secsRemaining.
    /// </summary>
    public void SetDetails(string targetName, string IPAddrLink, TimerType timerType, double secsRemaining, double totalSeconds, int targetLevel, UpdateTimerHUDUIItem updater, UpdateTimerHUDUIItem frameUpdater, bool isShowRemain = false)
    {
        this.isShowRemain = isShowRemain;

        mIPAddrLink = IPAddrLink;
        mTimerType = timerType;
        mRealtimeRemaining = secsRemaining;
        mSecondsRemaining = secsRemaining;
        mTotalSeconds = totalSeconds;
        mTargetLevel = targetLevel;
        _updater = updater;
        this.frameUpdater = frameUpdater;

        // An empty targetName keeps whatever mTargetName held before. A non-empty one is localized
        // as a term key.
        if (targetName != string.Empty)
        {
            mTargetName = I2.Loc.ScriptLocalization.Get(targetName, false);
        }

        // Construct, upgrade and destruct keep mFreeTimeAllowed. Every other listed type turns it
        // off. A type not listed keeps the previous mActionName.
        switch (timerType)
        {
            case TimerType.TIMER_CONSTRUCT:
                mActionName = "BUILDING";        
            break;
            case TimerType.TIMER_UPGRADE:
                mActionName = "UPGRADING";          
            break;
            case TimerType.TIMER_DESTRUCT:
                mActionName = "DESTROYING";          
            break;
            case TimerType.TIMER_TRAIN:
                mActionName = "TRAINING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_HEAL:
                mActionName = "HEALING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_MARCH:
                mActionName = "MARCHING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_ENCAMPING:
                mActionName = "ENCAMPING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_GATHER:
                mActionName = "GATHERING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_PVE:
                mActionName = "MARCHING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_PVPMarch:
                mActionName = "MARCHING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_RESEARCH:
                mActionName = "RESEARCHING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_QUEST:
                mActionName = "QUEST";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_ANTI_SCOUT:
                mActionName = "ANTI_SCOUT";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_PEACE_SHIELD:
                mActionName = "PEACE_SHIELD";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_FORGE:
                mActionName = "FORGE";
                mFreeTimeAllowed = false;
                break;
        }

        // Empties the fill. Without a UIProgressBar, mTimerBar must already be assigned here.
        if (mProgressBar != null)
        {
            mProgressBar.value = 0.0f;
        }
        else
        {
            mTimerBar.width = 0;
        } 

        if (mSpeedUpDescription != null)
        {
            mSpeedUpDescription.text = string.Empty;
        }

        if(mHelpDescription != null)
        {
            mHelpDescription.text = string.Empty;
        }

        if(mFreeDescription != null)
        {
            mFreeDescription.text = string.Empty;
        }

        if (mTimeLabel != null)
        {
            mTimeLabel.text = string.Empty;
        }

        // Seeded so the first OnUpdate swaps the description immediately.
        _displayTimer = 2.0f;

        EstablishFreeTimeSecs();

        // Cached for OnUpdate, which swaps messages only while its currentValue equals 1. With no
        // ColorMultiplier on the object, the description never changes.
        _colorMultiplier = this.gameObject.GetComponent<ColorMultiplier>();
        _ready = true;

        if (speedUpBt != null)
            speedUpBt.isEnabled = isShowRemain == false;
    }

    /// <summary>
    /// Calls Stop first so ticking halts before the GameObject is destroyed.
    /// </summary>
    public void Destroy()
    {
        Stop();
        DestroyObject(this.gameObject);
    }

    /// <summary>
    /// Re-enables OnUpdate without touching any stored detail.
    /// </summary>
    public void Resume()
    {
        _ready = true;
    }

    /// <summary>
    /// Clears _ready, so OnUpdate returns at once until Resume or SetDetails.
    /// </summary>
    public void Stop()
    {
        StopCoroutine("SwitchMessage");

        _ready = false;
    }

    public void KillCR()
    {
        StopCoroutine("SwitchMessage");
    }

    public void OnUpdate(int serverTime)
    {
        // Hidden or not-yet-configured items skip the whole tick, so counters and
        // mRealtimeRemaining do not advance.
        if (!_ready || !gameObject.activeInHierarchy)
        {
            return;
        }
        
        EstablishFreeTimeSecs();
        
        JobHandle job = JobManager.Instance.GetJob(mJobID);
        mSecondsRemaining = (job != null ? job.LeftTime() : 0);

        // Example: if mFreeTimeSecs is 300 and 120 seconds remain, the free bar shows. This branch
        // dereferences all three bars without null checks.
        if (mFreeTimeAllowed && mSecondsRemaining < mFreeTimeSecs)
        {
            mFreeBar.SetActive(true);
            mSpeedUpBar.SetActive(false);
            mHelpBar.SetActive(false);

            mTimerBar = mFreeBar.GetComponent<UISprite>();
        }
        else
        {
            // The help bar shows only when the job exists and CanHelp finds no help already
            // requested for its job class. Otherwise the speed-up bar is the fallback.
            JobEvent jobEvent = GetJobEvent(mTimerType);

            if (job != null && CanHelp(jobEvent))
            {
                if (mFreeBar != null)
                {
                    mFreeBar.SetActive(false);
                }

                if (mHelpBar != null)
                {
                    mHelpBar.SetActive(true);
                    mTimerBar = mHelpBar.GetComponent<UISprite>();
                }

                if (mSpeedUpBar != null)
                {
                    mSpeedUpBar.SetActive(false);
                }
            }
            else
            {
                if (mFreeBar != null)
                {
                    mFreeBar.SetActive(false);
                }

                if (mHelpBar != null)
                {
                    mHelpBar.SetActive(false);
                }

                // Unlike the free and help bars, mSpeedUpBar is used without a null check here.
                mSpeedUpBar.SetActive(true);
                mTimerBar = mSpeedUpBar.GetComponent<UISprite>();
            }
        }

        // Sanity
        if (mSecondsRemaining < 0.0)
            mSecondsRemaining = 0.0;

        // Elapsed fraction. Example: total 600, remaining 150 gives 0.75, or 0.25 when
        // isShowRemain inverts it. A zero mTotalSeconds makes this a float division by zero,
        // giving NaN or an infinity rather than throwing.
        var value = (((float)mTotalSeconds - (float)mSecondsRemaining) / (float)mTotalSeconds);
        if (isShowRemain)
        {
            value = 1 - value;
        }

		if (mProgressBar != null)
        {
            mProgressBar.value = value;
        }
        else
        {
            mTimerBar.width = 20 + (int)(totalProgressWidth * value);
        }

        mTimeLabel.text = Utils.ConvertSecsToString(mSecondsRemaining);

        // Adds 1 per tick and subtracts 2 whenever it passes 2. From the seed of 2 it runs 3
        // (swap), 1, 2, 3 (swap), so swaps fall on every second tick. They alternate between the
        // target name and the action name.
        _displayTimer++;
        if (_displayTimer > 2)
        {
            if (_colorMultiplier != null && _colorMultiplier.currentValue == 1)
            {
                if (!_showAction)
                {
                    _showAction = true;
                    // Runs before the target-name swap starts, so the updater can change
                    // mTargetName in time for it to be shown.
                    if (_updater != null)
                        _updater(this);
                    StartCoroutine(SwitchMessage(mTargetName));
                }
                else
                {
                    _showAction = false;
                    StartCoroutine(SwitchMessage(mActionName));
                }
            }

            _displayTimer -= 2;
        }

        mRealtimeRemaining--;
        mRealtimeRemaining = (mRealtimeRemaining < 0.0) ? 0.0 : mRealtimeRemaining;
        if (frameUpdater != null)
            frameUpdater(this);
    }

    /// <summary>
    /// Returns true only when the event is known, the player is in an alliance, and the alliance's
    /// help list holds no record for this player on any job of that class. One pending request for
    /// any job of the class hides help for all of them.
    /// </summary>
    private static bool CanHelp(JobEvent jobEvent)
    {
        if (jobEvent == JobEvent.JOB_UNKNOWN)
        {
            return false;
        }

        if (PlayerData.inst.allianceId > 0)
        {
            long allianceId = PlayerData.inst.allianceId;
            long playerId = PlayerData.inst.uid;

            var allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);
            var jobDict = JobManager.Instance.GetJobDictByClass(jobEvent);

            Dictionary<long, JobHandle>.Enumerator itr = jobDict.GetEnumerator();
            bool helpRequested = false;
            while (itr.MoveNext())
            {
                long jobId = itr.Current.Key;
                DB.AllianceHelpData helpData = allianceData.helps.Get(allianceId, playerId, jobId);
                if (helpData != null)
                {
                    helpRequested = true;
                    break;
                }
            }

            return !helpRequested;
        }

        return false;
    }

    /// <summary>
    /// Construct and upgrade share the construction class. Types not listed map to JOB_UNKNOWN,
    /// which makes CanHelp false and OnHelpBtnPressed do nothing.
    /// </summary>
    private static JobEvent GetJobEvent(TimerType type)
    {
        switch (type)
        {
            case TimerType.TIMER_CONSTRUCT:
            case TimerType.TIMER_UPGRADE:
                return JobEvent.JOB_BUILDING_CONSTRUCTION;
            case TimerType.TIMER_DESTRUCT:
                return JobEvent.JOB_BUILDING_DECONSTRUCTION;
            case TimerType.TIMER_HEAL:
                return JobEvent.JOB_HEALING_TROOPS;
            case TimerType.TIMER_RESEARCH:
                return JobEvent.JOB_RESEARCH;
            default:
                return JobEvent.JOB_UNKNOWN;
        }
    }

    /// <summary>
    /// Fades the three description labels out, swaps their text, then fades them back in. Each half
    /// lasts about 1/8 s because t grows by deltaTime × 8. It ends early if any label is missing.
    /// </summary>
    public IEnumerator SwitchMessage(string toMsg)
    {
        string jobIDtext = string.Empty;

        // Fade out
        for (float t = 0; t < 1;)
        {
            if (mSpeedUpDescription == null || mHelpDescription == null || mFreeDescription == null)
                yield break;

            mSpeedUpDescription.alpha = Mathf.Lerp(1, 0, t);
            mHelpDescription.alpha = Mathf.Lerp(1, 0, t);
            mFreeDescription.alpha = Mathf.Lerp(1, 0, t);
            yield return null;
            t += Time.deltaTime * 8;
        }

        // Change Text
        if (mSpeedUpDescription != null)
        {
            mSpeedUpDescription.text = toMsg + jobIDtext;
            mHelpDescription.text = toMsg + jobIDtext;
            mFreeDescription.text = toMsg + jobIDtext;
        }

        // Fade In
        for (float t = 0; t < 1;)
        {
            if (mSpeedUpDescription == null || mHelpDescription == null || mFreeDescription == null)
                yield break;

            mSpeedUpDescription.alpha = Mathf.Lerp(0, 1, t);
            mHelpDescription.alpha = Mathf.Lerp(0, 1, t);
            mFreeDescription.alpha = Mathf.Lerp(0, 1, t);

            yield return null;
            t += Time.deltaTime * 8;
        }
    }

    /// <summary>
    /// March, PvP-march and PvE timers open the march speed-up popup. All others open the general
    /// speed-up popup.
    /// </summary>
    public void OnSpeedUpBtnPressed()
    {
        if (mTimerType == TimerType.TIMER_MARCH || mTimerType == TimerType.TIMER_PVPMarch || mTimerType == TimerType.TIMER_PVE)
        {
            SelectUseItemByType(ItemBag.ItemType.marchspeed, this);
        }
        else
        {
            SelectUseItemByType(ItemBag.ItemType.speedup, this);
        }
    }

    /// <summary>
    /// For speedup, passes the job id and timer type to SpeedUpPopup. For marchspeed, reads
    /// "marchId" from the job's Hashtable data, so the job must still exist and carry that key. The
    /// four resource types open the item store. Any other type does nothing.
    /// </summary>
    void SelectUseItemByType(ItemBag.ItemType tp, TimerHUDUIItem timerItem)
    {
        switch (tp)
        {
            case ItemBag.ItemType.speedup:
                {
                    UI.UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter() { jobId = timerItem.mJobID, speedupType = ItemBag.ItemType.speedup, timerType = timerItem.mTimerType });
                }
                break;
            case ItemBag.ItemType.marchspeed:
                {
                    var jobHandle = JobManager.Instance.GetJob(timerItem.mJobID);
                    var jobData = jobHandle.Data as System.Collections.Hashtable;
                    var parameter = new MarchSpeedUpPopup.Parameter();
                    var marchId = long.Parse(jobData["marchId"].ToString());
                    parameter.marchData = DB.DBManager.inst.DB_March.Get(marchId);

                    UI.UIManager.inst.OpenPopup("MarchSpeedUpPopup", parameter);
                }
                break;
            case ItemBag.ItemType.food:
            case ItemBag.ItemType.wood:
            case ItemBag.ItemType.ore:
            case ItemBag.ItemType.silver:
                {
                    UI.UIManager.inst.OpenDlg("ItemStore/ItemStoreDlg",
                        null, true, true, true);

                }
                break;
        }
    }

    public void OnFreeBtnPressed()
    {
        OnFree();
    }

    /// <summary>
    /// Spends the free speed-up on this item's job.
    /// </summary>
    public void OnFree()
    {
        ItemBag.Instance.UseFreeSpeedup(mJobID);
    }

    /// <summary>
    /// Asks the alliance for help only for the four job classes that GetJobEvent can produce.
    /// </summary>
    public void OnHelpBtnPressed()
    {
        JobEvent jobEvent = GetJobEvent(mTimerType);
        switch (jobEvent)
        {
            case JobEvent.JOB_BUILDING_CONSTRUCTION:
            case JobEvent.JOB_BUILDING_DECONSTRUCTION:
            case JobEvent.JOB_RESEARCH:
            case JobEvent.JOB_HEALING_TROOPS:
                AllianceManager.Instance.AskHelp(mJobID, HelpRequestCallback);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On success, swaps to the speed-up bar so the help button cannot be pressed twice. The next
    /// OnUpdate picks the bar again through CanHelp.
    /// </summary>
    private void HelpRequestCallback(bool ret, object data)
    {
        if (ret)
        {
            mHelpBar.SetActive(false);
            mSpeedUpBar.SetActive(true);
            UI.UIManager.inst.toast.Show("Help request sent", null, 4, false);
        }
        else
        {
            UI.UIManager.inst.toast.Show("Help request failed", null, 4, false);
        }
    }

    /// <summary>
    /// Checks in priority order free, help, then speed-up, by each bar's activeSelf. It reports
    /// NONE when no bar is active or assigned.
    /// </summary>
    public SpeedupTypes GetSpeedupState()
    {
        if (mFreeBar != null && mFreeBar.activeSelf == true)
        {
            return SpeedupTypes.SPEEDUP_FREE;
        }
        else if (mHelpBar != null && mHelpBar.activeSelf == true)
        {
            return SpeedupTypes.SPEEDUP_HELP;
        }
        else if (mSpeedUpBar != null && mSpeedUpBar.activeSelf == true)
        {
            return SpeedupTypes.SPEEDUP_SPEEDUP;
        }

        return SpeedupTypes.SPEEDUP_NONE;
    }

    /// <summary>
    /// Presses whichever action the visible bar currently offers.
    /// </summary>
    public void PushSpeedupBtn()
    {
        switch (GetSpeedupState())
        {
            case SpeedupTypes.SPEEDUP_FREE:
                OnFreeBtnPressed();
                break;
            case SpeedupTypes.SPEEDUP_HELP:
                OnHelpBtnPressed();
                break;
            case SpeedupTypes.SPEEDUP_SPEEDUP:
                OnSpeedUpBtnPressed();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the job first, then notifies onCancelled with this item.
    /// </summary>
    public void CancelTimer()
    {
        JobManager.Instance.RemoveJob(mJobID);

        if (onCancelled != null)
        {
            onCancelled(this);
        }
    }
    /// <summary>
    /// Optional. SetDetails disables it for remain-style timers.
    /// </summary>
    public UIButton speedUpBt;
    ColorMultiplier _colorMultiplier;
    /// <summary>
    /// All outputs default to empty. Each case reads the sprites of the first UIButton under the
    /// active bar, so that child must exist. The speed-up case leaves btnText empty.
    /// </summary>
    public void GetSpriteData(out string fillerName,   out string normal, out string hover, out string pressed, out string btnText)
    {
        fillerName =   string.Empty;
        normal =       string.Empty;
        hover =        string.Empty;
        pressed =      string.Empty;
        btnText =      string.Empty;

        switch (GetSpeedupState())
        {
            case SpeedupTypes.SPEEDUP_FREE:

                fillerName =   mTimerBar.spriteName;
                normal =       mFreeBar.GetComponentInChildren<UIButton>().normalSprite;
                hover =        mFreeBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed =      mFreeBar.GetComponentInChildren<UIButton>().pressedSprite;
                btnText =      ScriptLocalization.Get("FREE", false);
                break;
            case SpeedupTypes.SPEEDUP_HELP:

                fillerName =   mTimerBar.spriteName;
                normal =       mHelpBar.GetComponentInChildren<UIButton>().normalSprite;
                hover =        mHelpBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed =      mHelpBar.GetComponentInChildren<UIButton>().pressedSprite;
                btnText =      ScriptLocalization.Get("HELP", false);
                break;
            case SpeedupTypes.SPEEDUP_SPEEDUP:

                fillerName =   mTimerBar.spriteName;
                normal =       mSpeedUpBar.GetComponentInChildren<UIButton>().normalSprite;
                hover =        mSpeedUpBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed =      mSpeedUpBar.GetComponentInChildren<UIButton>().pressedSprite;
                break;
        }
    }

    /// <summary>
    /// Starts from a base of 0, so the threshold is the SPEEDUP_TIME effect alone.
    /// </summary>
    private void EstablishFreeTimeSecs()
    {
        mFreeTimeSecs = Property.EffectiveValue(0f, Property.SPEEDUP_TIME);
    }
}
