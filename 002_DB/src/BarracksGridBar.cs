/*
 * Shows a level as a row of pips: the first value sprites are enabled and the rest are disabled.
 * For example, a value of 3 with 5 sprites shows pips 0–2, a value of 0 or less hides them all,
 * and any value at or above the count shows them all.
 */
using UnityEngine;

public class BarracksGridBar : MonoBehaviour {
        public UISprite[] sprites;

        public void SetValue(int value)
        {
                for (int i = 0; i < sprites.Length; i++)
                {
                        if (i < value)
                        {
                                sprites[i].enabled = true;
                        } else {
                                sprites[i].enabled = false;
                        }
                }
        }
}
