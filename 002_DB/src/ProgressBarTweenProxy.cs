/*
 * Moves a UIProgressBar toward a target value with speed that rises over time. It steps the bar
 * each frame from Oscillator's update event and moves one entry up a speed table each second from
 * Oscillator's second event. Play sets the direction and target, applies one immediate step of
 * BaseValue / maxSize, and subscribes only if that step did not already reach the target. Each
 * frame after that adds speed / maxSize × deltaTime, clamps with IsFinish and unsubscribes on
 * arrival. Slider and MaxSize must be set before Play.
 */
using System.Collections.Generic;
using System;

public class ProgressBarTweenProxy
{
    private float elapseTime;
    private bool isInit;
    public List<EventDelegate> onChange;

    private UIProgressBar slider;

    public UIProgressBar Slider
    {
        set { this.slider = value; }
        get { return this.slider; }
    }

    private int minSize;
    public int MinSize
    {
        set { this.minSize = value; }
        get { return this.minSize; }
    }

    private int maxSize;
    public int MaxSize
    {
        set { this.maxSize = value; }
        get { return this.maxSize; }
    }
    private float _targetValue = 1.0f;

    /// <summary>
    /// Speeds in units per second; they are scaled by BaseValue and divided by maxSize. With
    /// maxSize 100 and BaseValue 1, the first second moves 0.01 of the bar per second and the last
    /// entry moves 1.9 per second.
    /// </summary>
    private List<int> speeds = new List<int>();

    public double CurrentValue
    {
        get;
        private set;
    }

    private float factor = 6;
    private int speedIndex;

    private int direction = 1;
    public int BaseValue = 1;

    public ProgressBarTweenProxy()
    {
        speeds.Add(1);
        speeds.Add(3);
        speeds.Add(5);
        speeds.Add(9);
        speeds.Add(13);
        speeds.Add(19);
        speeds.Add(27);
        speeds.Add(37);
        speeds.Add(50);
        speeds.Add(70);
        speeds.Add(100);
        speeds.Add(140);
        speeds.Add(190);
    }

    /// <summary>
    /// The sign of the result follows direction, so a decreasing run gives a negative step.
    /// </summary>
    public float GetSpeed()
    {
        float speed = (float)speeds[SpeedIndex] * (float)BaseValue;
        return direction * speed;
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.updateEvent += OnUpdateHandler;
        Oscillator.Instance.secondEvent += OnSecondHandler;
    }

    private void OnSecondHandler(int time)
    {
        // One step up the speed table per second; SpeedIndex keeps it at the last entry.
        speedIndex++;
    }

    private int SpeedIndex
    {
        get
        {
            if (speedIndex >= speeds.Count)
            {
                // Writes the clamp back, so after twelve seconds the index stays on 190.
                speedIndex = speeds.Count - 1;
            }
            return speedIndex;
        }
    }

    private void RemoveEventHandler()
    {
        speedIndex = 0;
        isInit = false;
        Oscillator.Instance.updateEvent -= OnUpdateHandler;
        Oscillator.Instance.secondEvent -= OnSecondHandler;
    }

    private void OnUpdateHandler(double time)
    {
        if (!isRuning)
        {
            return;
        }
        float currentSpeed = GetSpeed();
        // Example: speed 5, maxSize 50 and deltaTime 0.02 add 0.002 to CurrentValue this frame.
        double val = currentSpeed / maxSize;
        val *= UnityEngine.Time.deltaTime;
        CurrentValue += val;
       

        float result = (float)CurrentValue;
        if (IsFinish(ref result))
        {
            isRuning = false;
            RemoveEventHandler();
        }
        slider.value = result;
    }

    /// <summary>
    /// A value past the target in the direction of travel is clamped to the target and ends the
    /// run. A value exactly equal to the target does not end it.
    /// </summary>
    private bool IsFinish(ref float result)
    {
        bool isFinish = false;
        if (direction > 0)
        {
            if (result > _targetValue)
            {
                result = _targetValue;
                isFinish = true;
            }
        }
        else
        {
            if (result < _targetValue)
            {
                result = _targetValue;
                isFinish = true;
            }
        }
        return isFinish;
    }

    public void Stop()
    {
        RemoveEventHandler();
        // Also stops any iTween animation running on the bar's foreground widget.
        iTween.Stop(slider.foregroundWidget.gameObject);
    }
    private bool isRuning;
    public void Play(int direction = 1, float targetValue = -1)
    {
        // An exact match with the current bar value does nothing. The default -1 only matches a
        // bar value of -1.
        if (targetValue == this.slider.value)
        {
            return;
        }
        // Each new Play starts again from the slowest speed.
        speedIndex = 0;
        this.direction = direction;
        isRuning = true;
        if (direction > 0)
        {
            _targetValue = 1.0f;
        }
        else
        {
            // A decreasing run stops at minSize / maxSize by default. For example, minSize 1 and
            // maxSize 10 give 0.1.
            _targetValue = (float)minSize / maxSize;
        }

        if (targetValue != -1)
        {
            _targetValue = targetValue;
        }

        // isInit prevents a second subscription. A Play during a run only changes the direction,
        // target and speed. Stop clears the flag.
        if (!isInit)
        {
            bool isFinish = false;

            if (this.maxSize > 0)
            {
                float deltaValue = (float)BaseValue / maxSize;
                // Example: bar at 0.5, BaseValue 1, maxSize 10 and direction 1 give 0.6 at once.
                CurrentValue = this.slider.value + direction * deltaValue;
                float tempResult = (float)CurrentValue;
                isFinish = IsFinish(ref tempResult);
                this.slider.value = tempResult;
            }

            // If the first step already reached the target, no frame updates are subscribed.
            if (isFinish)
            {
                return;
            }

            AddEventHandler();
            isInit = true;
        }
    }
}
