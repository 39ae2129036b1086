/*
 * Shows the post chest's arrival animation and countdown from TimerChestManager, refreshed each
 * Oscillator second while enabled. A click claims the chest once it is ready.
 */
using UnityEngine;

public class BuildingControllerPost : BuildingControllerNew
{
    public TimerChestManager timerChestManager;
    public Animation postChestArrived;
    public TextMesh postArriveTime;

    private bool _prepare = true;

    public void OnBuildingClick()
    {
        if (timerChestManager.isPrepare)
        {
            timerChestManager.ClaimChest();
        }
    }

    /// <summary>
    /// The setter toggles the arrival animation only when the value changes.
    /// </summary>
    private bool prepare
    {
        get { return _prepare; }
        set
        {
            if (value != _prepare)
            {
                _prepare = value;
                postChestArrived.gameObject.SetActive(value);
            }
        }
    }

    public void OnSeconed(int serverTime)
    {
        prepare = timerChestManager.isPrepare;
        // The animation's active state is set again here, so it matches isPrepare even when the
        // value did not change.
        postChestArrived.gameObject.SetActive(prepare);
        postArriveTime.text = Utils.FormatTime(timerChestManager.leftTime, false);
        // The countdown text is hidden once the time left reaches 0.
        postArriveTime.gameObject.SetActive(timerChestManager.leftTime != 0);
    }

    public void OnEnable()
    {
        timerChestManager.Init();
        // _prepare starts true, so the first enable flips it and hides the arrival animation.
        prepare = false;
        Oscillator.Instance.secondEvent += OnSeconed;
    }

    public void OnDisable()
    {
        Oscillator.Instance.secondEvent -= OnSeconed;
    }
}
