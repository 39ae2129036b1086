using System;
using UnityEngine;
using UI;

/// <summary>
/// Asks the player to confirm or cancel; UIManager.ShowConfirmationBox opens it. Either button
/// closes the box, then runs its action.
/// </summary>
public class ChooseConfirmationBox : Popup
{
	/// <summary>
	/// Bit flags: which buttons show.
	/// </summary>
	public enum ButtonState
	{
		ConfirmButton = 0x1,
		CancelButton = 0x2,
		BothButton = ConfirmButton | CancelButton
	}

	public class Parameter : PopupParameter
	{
		public string title;

		public string content;

		public string confirmLabel;

		public string cancelLabel;

		public ButtonState buttonState;

		/// <summary>
		/// May be null: the button then only closes the box.
		/// </summary>
		public Action onConfirm;

		public Action onCancel;
	}

	public UILabel title;

	public UILabel content;

	public UILabel confirmLabel;

	public UILabel cancelLabel;

	public UIButton confirmButton;

	public UIButton cancelButton;

	private Parameter m_Parameter;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		title.text = m_Parameter.title;
		content.text = m_Parameter.content;
		confirmLabel.text = m_Parameter.confirmLabel;
		cancelLabel.text = m_Parameter.cancelLabel;
		NGUITools.SetActive(confirmButton.gameObject, (m_Parameter.buttonState & ButtonState.ConfirmButton) > 0);
		NGUITools.SetActive(cancelButton.gameObject, (m_Parameter.buttonState & ButtonState.CancelButton) > 0);
	}

	public void OnConfirmPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.onConfirm != null)
		{
			m_Parameter.onConfirm();
		}
	}

	public void OnCancelPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.onCancel != null)
		{
			m_Parameter.onCancel();
		}
	}
}
