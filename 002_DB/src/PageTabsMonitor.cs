using System;
using UnityEngine;

/// <summary>
/// A row of page tabs of which one is current. A click on a tab makes it current and reports it
/// through onTabSelected; SetCurrentTab does the same from code, reporting only when asked.
/// ShowButton(n) shows the first n tabs and hides the others.
/// </summary>
public class PageTabsMonitor : MonoBehaviour
{
	public UIButton[] buttons;

	public Action<int> onTabSelected;

	private int _selection;

	public int selection
	{
		get
		{
			return _selection;
		}
	}

	private void Awake()
	{
		if (buttons == null)
		{
			return;
		}
		for (int i = 0; i < buttons.Length; i++)
		{
			int index = i;
			EventDelegate.Add(buttons[i].onClick, delegate
			{
				SetCurrentTab(index, true);
			});
		}
	}

	public void SetCurrentTab(int index, bool notify)
	{
		_selection = index;
		if (notify && onTabSelected != null)
		{
			onTabSelected(index);
		}
	}

	public void ShowButton(int count)
	{
		if (buttons == null)
		{
			return;
		}
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(i < count);
		}
	}
}
