/*
 * Shows a preformatted time string on its label.
 */
using UnityEngine;

public class TimeEntryView : MonoBehaviour
{
	public UILabel timeLabel = null;

	public void UpdateUI(string time)
	{
        timeLabel.text = time;

    }
}
