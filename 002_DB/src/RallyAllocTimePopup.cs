/*
 * Lets the player pick one of six time options, each marked by a checker sprite. ShowPopup marks
 * the starting index, 1 by default, and each click moves the mark. Set passes the chosen index to
 * onSetTime and hides the popup.
 */
using System;
using UnityEngine;
using UI;


public class RallyAllocTimePopup : MonoBehaviour
{
	protected struct Data
	{
		public int timeIndex;
	}

	[Serializable]
	protected class Panel
	{
		public const int MAX_TOGGLE_COUNT = 6;

		public UIButton BT_cancel;
		public UIButton BT_set;

		public UISprite[] checkers = new UISprite[MAX_TOGGLE_COUNT];
	}

	public System.Action<int> onSetTime;

	[SerializeField]
	private Panel panel;

	private Data data = new Data();

	/// <summary>
	/// The index must lie in 0..5 to address the checkers array.
	/// </summary>
	public void ShowPopup(int index = 1)
	{
		gameObject.SetActive(true);
		data.timeIndex = index;

		ClearToggle();
		panel.checkers[data.timeIndex].gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ClickToggle(int i)
	{
		// Only the previously marked checker is turned off, which keeps exactly one checker
		// visible.
		panel.checkers[data.timeIndex].gameObject.SetActive(false);

		data.timeIndex = i;
		panel.checkers[data.timeIndex].gameObject.SetActive(true);
	}

	private void ClearToggle()
	{
		for (int i = 0; i < Panel.MAX_TOGGLE_COUNT; i++)
		{
			panel.checkers[i].gameObject.SetActive(false);
		}
	}

	public void OnTime0Click()
	{
		ClickToggle(0);
	}
	
	public void OnTime1Click()
	{
		ClickToggle(1);
	}
	
	public void OnTime2Click()
	{
		ClickToggle(2);
	}
	
	public void OnTime3Click()
	{
		ClickToggle(3);
	}
	
	public void OnTime4Click()
	{
		ClickToggle(4);
	}	
	
	public void OnTime5Click()
	{
		ClickToggle(5);
	}
	

	/// <summary>
	/// Cancel closes the current dialog through UIManager and never calls onSetTime.
	/// </summary>
	public void OnCancelButtonClick()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnSetButtonClick()
	{
		if (onSetTime != null)
		{
			onSetTime(data.timeIndex);
		}
		gameObject.SetActive(false);
	}
}
