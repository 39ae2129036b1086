using System;
using UnityEngine;

/// <summary>
/// A row of tab buttons of which one is selected. A click on a button selects it; each change of
/// the selection, by click or by SelectedIndex, is reported through OnSelectedHandler (the selected
/// index set again is no change).
/// </summary>
public class UIButtonBar : MonoBehaviour
{
	public UIButton[] buttons;

	public Action<int> OnSelectedHandler;

	private int _selectedIndex = -1;

	public int SelectedIndex
	{
		get
		{
			return _selectedIndex;
		}
		set
		{
			if (_selectedIndex == value)
			{
				return;
			}
			_selectedIndex = value;
			if (OnSelectedHandler != null)
			{
				OnSelectedHandler(value);
			}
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
				SelectedIndex = index;
			});
		}
	}
}
