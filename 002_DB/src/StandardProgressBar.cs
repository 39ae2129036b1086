/*
 * Ties a slider, a text input and plus/minus buttons to one integer count kept within [0,
 * maxCount]. The CurrentCount setter clamps the value, updates the bar and the input, and fires
 * onValueChanged only on a real change. Bar and input change callbacks write back through that
 * setter. Holding the increase or decrease button animates the bar through ProgressBarTweenProxy.
 * Init sets the range and must come before use.
 */
using UnityEngine;

public class StandardProgressBar : MonoBehaviour
{
    public UIButton plusBtn;
    public UIButton minusBtn;
    public UISlider bar;
    public UIInput input;

    public System.Action<int> onValueChanged;
    private int maxCount;
    private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
    /// <summary>
    /// Starting at -1 makes the first assignment count as a change, even for 0.
    /// </summary>
    private int currentCount = -1;
    public int CurrentCount
    {
        get
        {
            return currentCount;
        }
        set
        {
            if (currentCount != value)
            {
                // Example: with maxCount 10, a value of 15 becomes 10 and -3 becomes 0.
                if (value > maxCount)
                {
                    value = maxCount;
                }
                if (value < 0)
                {
                    value = 0;
                }
                currentCount = value;
                UpdateBarUI(CurrentCount);
                UpdateInputUI(CurrentCount);

                if (onValueChanged != null)
                {
                    onValueChanged(currentCount);
                }
            }

        }
    }

    public void Init(int initcount, int maxcount)
    {
        this.maxCount = maxcount;
        // A range of 0 disables the controls and uses 1 as maxCount, so later bar math never
        // divides by zero.
        if (this.maxCount == 0)
        {
            Enabled(false);
            this.maxCount = 1;
        }
        else
        {
            Enabled(true);
        }
        this.CurrentCount = initcount;
        // Also sets the bar when the count did not change and the setter skipped it.
        UpdateBarUI(CurrentCount);
    }

    public void Enabled(bool sts)
    {
        plusBtn.isEnabled = sts;
        minusBtn.isEnabled = sts;
        bar.enabled = sts;
        input.enabled = sts;
    }

    private void UpdateBarUI(int count)
    {
        if (maxCount == 0)
        {
            bar.value = 1;
        }
        else
        {
            // Example: count 3 with maxCount 12 puts the bar at 0.25.
            bar.value = (float)count / (float)maxCount;
        }
    }

    private void UpdateInputUI(int count)
    {
        input.value = count.ToString();
    }

    public void OnPlusBtnPressed()
    {

    }

    public void OnMinusBtnPressed()
    {

    }

    public void OnIncreaseButtonDown()
    { 
        autoFix = false;
        proxy.MaxSize = this.maxCount;
        proxy.Slider = bar;
        proxy.Play(1, -1);
    }

    public void OnIncreaseButtonUp()
    {
        proxy.Stop();
        autoFix = true;
    }

    public void OnDecreaseButtonDown()
    {
        autoFix = false;
        proxy.MaxSize = this.maxCount;
        proxy.Slider = bar;
        proxy.Play(-1, -1);
    }

    public void OnDecreaseButtonUp()
    {
        autoFix = true;
        proxy.Stop();
    }

    private bool autoFix = true; 
    public void OnBarChange()
    {
        // Rounds to the nearest count. Example: 0.26 × 12 = 3.12 gives 3.
        CurrentCount = Mathf.RoundToInt(bar.value * maxCount);
    }

    public void OnInputChange()
    {
        int count;
        // A failed parse leaves count at 0, so text that is not a number sets the count to 0.
        bool result = int.TryParse(input.value, out count);
        this.CurrentCount = count;
    }
}
