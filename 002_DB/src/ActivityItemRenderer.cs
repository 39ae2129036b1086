using System;

/// <summary>
/// One event entry: an icon with its labels (Icon) and a start button that opens the events
/// dialog; OnStartHandler tells the owner that the button was pressed.
/// </summary>
public class ActivityItemRenderer : Icon
{
	public event Action OnStartHandler;

	public void OnStartPressed()
	{
		UI.UIManager.inst.OpenDlg("Activity/ActivityMainDlg", null, true, true, true);
		if (OnStartHandler != null)
		{
			OnStartHandler();
		}
	}
}
