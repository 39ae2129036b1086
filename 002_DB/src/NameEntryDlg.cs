using System;
using UnityEngine;

/// <summary>
/// The city's name-entry panel: shown over the UI root, and closed by the player, when the caller
/// hears so.
/// </summary>
public class NameEntryDlg : MonoBehaviour
{
	private Action _onClosed;

	public void Show(Action onClosed)
	{
		_onClosed = onClosed;
		gameObject.SetActive(true);
	}

	public void OnClosePressed()
	{
		Destroy(gameObject);
		if (_onClosed != null)
		{
			_onClosed();
		}
	}
}
