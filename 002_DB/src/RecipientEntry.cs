using System;
using UnityEngine;

/// <summary>
/// One recipient of a mail being written. Removing it empties its name and tells the compose
/// dialog, which then drops it from the list.
/// </summary>
public class RecipientEntry : MonoBehaviour
{
	public UILabel recipient;

	public UIButton removeBtn;

	public event Action<RecipientEntry> OnRecipientChange;

	/// <summary>
	/// An alliance mail's recipients are fixed, so their remove button is off.
	/// </summary>
	public bool InputEnalbed
	{
		get
		{
			return removeBtn.isEnabled;
		}
		set
		{
			removeBtn.isEnabled = value;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		EventDelegate.Set(removeBtn.onClick, OnRemoveBtnClick);
	}

	void OnRemoveBtnClick()
	{
		recipient.text = string.Empty;
		if (OnRecipientChange != null)
			OnRecipientChange(this);
	}
}
