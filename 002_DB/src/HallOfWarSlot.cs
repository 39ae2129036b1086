/*
 * Shows one rally in the hall of war. Setup stores the rally id, and RefreshData copies the rally
 * owner's and target's names, city names and K/X/Y coordinates from the database into labels. It
 * also stores the rally's wait window and state. OnSecond runs on every tick of Oscillator's
 * per-second event and updates the countdown text and progress slider while the rally is waiting.
 * In any other state it shows the finished values and stops listening. OnEnable and OnDisable pair
 * the subscriptions to rally data changes and to the second tick. The secondFlag field keeps the
 * tick handler from being attached twice.
 */
using DB;
using System;
using UI;
using UnityEngine;

public class HallOfWarSlot : MonoBehaviour
{
    private long _rallyId;
    private int _rallyWaitStartTime;
    private int _rallyWaitEndTime;
    private RallyData.RallyState state;

    [SerializeField]
    private Panel panel;

    [Serializable]
	protected class Panel
	{
        public UILabel rallyOwnerName;
        public UILabel rallyCityName;
        public UILabel rallyOwnerCoordinateK;
        public UILabel rallyOwnerCoordinateX;
        public UILabel rallyOwnerCoordinateY;

        public UILabel rallyTargetName;
        public UILabel rallyTargetCityName;
        public UILabel rallyTargetCoordinateK;
        public UILabel rallyTargetCoordinateX;
        public UILabel rallyTargetCoordinateY;

        public UILabel troopCount;
        public UISlider marchLeftTimeSlider;
        public UILabel marchLeftTimeText;
        public UIButton BT_detail;
    }

    public void Setup(long rallyId)
    {
        _rallyId = rallyId;

        RefreshData();
    }

    private void RefreshData()
    {
        // A rally id of -1 means the slot has nothing to show, so no lookup is made.
        if (_rallyId == -1)
            return;
        var rallyData = GameEngine.Instance.DBManager.DB_Rally.Get(_rallyId);
        // If the rally no longer exists, the slot stops here and leaves its labels as they were.
        if (rallyData == null)
        {
            if (UIManager.inst.IsTheCurrentDialog("RallyDlg"))
            {
				// on the rally dialog, close it
                UIManager.inst.CloseDlg(null);
            }
            return;
        }
        var ownerProfile = GameEngine.Instance.DBManager.DB_User.Get(rallyData.ownerUid);
        // A missing user or city leaves that side's labels showing their previous values.
        if (ownerProfile != null)
        {
            panel.rallyOwnerName.text = ownerProfile.userName;
            var ownerCityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.ownerCityId);
            if (ownerCityData != null)
            {
                panel.rallyCityName.text = ownerCityData.cityName;
                panel.rallyOwnerCoordinateK.text = ownerCityData.cityLocation.K.ToString();
                panel.rallyOwnerCoordinateX.text = ownerCityData.cityLocation.X.ToString();
                panel.rallyOwnerCoordinateY.text = ownerCityData.cityLocation.Y.ToString();
            }
        }
        var targetProfile = GameEngine.Instance.DBManager.DB_User.Get(rallyData.targetUid);
        if (targetProfile != null)
        {
            panel.rallyTargetName.text = targetProfile.userName;

            var targetCityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.targetCityId);
            if (targetCityData != null)
            {
                panel.rallyTargetCityName.text = targetCityData.cityName;
                panel.rallyTargetCoordinateK.text = targetCityData.cityLocation.K.ToString();
                panel.rallyTargetCoordinateX.text = targetCityData.cityLocation.X.ToString();
                panel.rallyTargetCoordinateY.text = targetCityData.cityLocation.Y.ToString();
            }
        }
        _rallyWaitStartTime = rallyData.waitTimeDuration.startTime;
        _rallyWaitEndTime = rallyData.waitTimeDuration.endTime;

        // Reattaches the tick handler if an earlier non-waiting state made OnSecond detach it.
        if(rallyData.state == RallyData.RallyState.waitRallying)
        {
            if (secondFlag == false)
            {
                Oscillator.Instance.secondEvent += OnSecond;
                secondFlag = true;
            }
        }

        panel.troopCount.text = rallyData.totalTroopsCount.ToString();
        state = rallyData.state;

        // Draws the countdown now rather than waiting up to a second for the next tick.
        OnSecond(NetServerTime.inst.ServerTimestamp);
    }

    public void ClickRallyDetailButton()
    {
        UIManager.inst.OpenDlg("RallyDlg", new PopupRallyDlg.Parameter() { rallyId = _rallyId }, true, true, true);
    }

    public void ClickDefenseDetailButton()
    {
        UIManager.inst.OpenDlg("DefenseDlg", new PopupDefenseDlg.Parameter() { rallyId = _rallyId }, true, true, true);
    }

    /// <summary>
    /// The rally id argument is ignored, so every change to any rally refreshes this slot.
    /// </summary>
    public void OnRallyStateChanged(long rallyId)
    {
        RefreshData();
    }

    public void OnSecond(int serverTime)
    {
        if (state == RallyData.RallyState.waitRallying)
        {
            // The countdown only updates while the end time is still ahead. Once the server time
            // reaches it, the labels keep their last values until the state changes.
            if (_rallyWaitEndTime > serverTime)
            {
                panel.marchLeftTimeText.text = Utils.FormatTime(_rallyWaitEndTime - serverTime, false);
                // Skips the slider when the window has zero length, which would otherwise divide
                // by zero.
                if (_rallyWaitEndTime != _rallyWaitStartTime)
                {
                    float sliderValue;
                    // The slider fills as time passes. For example, with start 100, end 160 and
                    // now 130, the remaining time is 30/60 = 0.5, so the slider is 0.5. At 145 it
                    // is 15/60 = 0.25, so the slider is 0.75.
                    sliderValue = 1.0f - Mathf.Clamp01((float)(_rallyWaitEndTime - serverTime) / (float)(_rallyWaitEndTime - _rallyWaitStartTime));
                    panel.marchLeftTimeSlider.value = sliderValue;
                    
                }

                if (secondFlag == false)
                {
                    Oscillator.Instance.secondEvent += OnSecond;
                    secondFlag = true;
                }
            }
        }
        else
        {
            // Every state other than waitRallying shows a finished timer and detaches from the
            // tick.
            panel.marchLeftTimeText.text = "Time's up";
            panel.marchLeftTimeSlider.value = 1.0f;

            if (secondFlag == true)
            {
                Oscillator.Instance.secondEvent -= OnSecond;
                secondFlag = false;
            }
        }
    }

    public void OnEnable()
    {
        // Attached without a guard on every enable; OnDisable removes it, so each enable is
        // matched by one disable.
        GameEngine.Instance.DBManager.DB_Rally.onRallyDataChanged += OnRallyStateChanged;

        if (secondFlag == false)
        {
            Oscillator.Instance.secondEvent += OnSecond;
            secondFlag = true;
        }
    }

    public void OnDisable()
    {
        GameEngine.Instance.DBManager.DB_Rally.onRallyDataChanged -= OnRallyStateChanged;

        if (secondFlag == true)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
            secondFlag = false;
        }
    }

    /// <summary>
    /// True while OnSecond is attached to Oscillator.secondEvent. Every add and remove checks this
    /// flag first.
    /// </summary>
    bool secondFlag = false;
}
