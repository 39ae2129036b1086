/*
 * Shows a fraction as a row of bars, the first ones opaque and the rest faint.
 */
using UnityEngine;

public class StatBarController : MonoBehaviour
{
    public UISprite[] mBars;

    public void SetPercent(float percent)
    {
        // With 4 bars at 0.6, (int)2.4 gives 2, so bars 0 and 1 are opaque.
        int count = (int)(mBars.Length * percent);
        SetCount(count);
    }

    public void SetCount(int count)
    {
        count--;
        for (int i = 0; i < mBars.Length; i++)
        {
            mBars[i].alpha = (i <= count ? 1f : 0.25f);
        }
    }
}
