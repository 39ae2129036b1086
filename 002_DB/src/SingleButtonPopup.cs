/*
 * Shows a message with one button and turns the press into a callback. OnShow copies the Parameter
 * fields selected by SetType bits into the labels and two Action fields. OnButtonClick runs the
 * stored action, plays the confirm sound and closes the popup by ID, while the close button runs
 * the close callback and closes.
 */
using System;
using UnityEngine;
using UI;

public class SingleButtonPopup : Popup
{
	public enum SetType
	{
		title = 0x1,
		description = 0x2,
		buttonEvent = 0x4,
		buttonText = 0x8
	}

	public class Parameter : PopupParameter
	{
		public Action buttonClickEvent;

		public string buttonText;

		public string description;

		public string title;

		public Action closeButtonCallbackEvent;

		public SetType setType = BASIC_TYPE;

		/// <summary>
		/// BASIC_TYPE leaves buttonText out, so the button keeps the label it already shows.
		/// </summary>
		public const SetType BASIC_TYPE = SetType.title | SetType.description | SetType.buttonEvent;

		public const SetType SET_BUTTON_TEXT = SetType.title | SetType.description | SetType.buttonEvent | SetType.buttonText;

		/// <summary>
		/// WARNING_POPUP sets no buttonEvent, so onButtonClick keeps its earlier value, which is
		/// null on a popup not shown before.
		/// </summary>
		public const SetType WARNING_POPUP = SetType.title | SetType.description;
	}

	[Serializable]
	protected class Panel
	{
		public UILabel LB_title;

		public UILabel LB_description;

		public UILabel LB_buttonText;

		public UIButton BTN_button;

		public UIButton BTN_closeButton;
	}

	private Action onButtonClick;

	private Action onCloseButtonClick;

	[SerializeField]
	private Panel panel;

	public void OnCloseButtonClick()
	{
		if (onCloseButtonClick != null)
		{
			onCloseButtonClick();
		}
		UIManager.inst.ClosePopup(ID, null);
	}

	public void OnButtonClick()
	{
		if (onButtonClick != null)
		{
			onButtonClick();
		}
		AudioManager.Instance.PlaySound("sfx_ui_comfirm");
		UIManager.inst.ClosePopup(ID, null);
	}

	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// orgParam must be this class's Parameter; the as-cast gives null otherwise.
		Parameter parameter = orgParam as Parameter;
		if ((parameter.setType & SetType.title) > 0)
		{
			panel.LB_title.text = parameter.title;
		}
		if ((parameter.setType & SetType.description) > 0)
		{
			panel.LB_description.text = parameter.description;
		}
		if ((parameter.setType & SetType.buttonText) > 0)
		{
			panel.LB_buttonText.text = parameter.buttonText;
		}
		if ((parameter.setType & SetType.buttonEvent) > 0)
		{
			onButtonClick = parameter.buttonClickEvent;
		}
		onCloseButtonClick = parameter.closeButtonCallbackEvent;
	}
}
