using System;
using UnityEngine;

/// <summary>
/// One suggested name under the recipient input of a mail being written; a click adds it as a
/// recipient.
/// </summary>
public class SuggestionRecipientEntry : MonoBehaviour
{
	public UILabel recipientLabel;

	public UIButton button;

	public event Action<SuggestionRecipientEntry> OnSuggestionRecipientClicked;

	public void Show()
	{
		gameObject.SetActive(true);
		EventDelegate.Set(button.onClick, OnClick);
	}

	void OnClick()
	{
		if (OnSuggestionRecipientClicked != null)
			OnSuggestionRecipientClicked(this);
	}
}
