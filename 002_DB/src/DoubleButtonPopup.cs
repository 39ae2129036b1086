/*
 * Shows a two-button question and turns the press into a callback. OnShow copies text and
 * callbacks from a Parameter into the labels and the three private Action fields, choosing each
 * one by a SetType bit. The click handlers later read those fields, run the stored action, play a
 * sound for the left and right buttons, and ask UIManager to close the popup by its ID. OnShow
 * must therefore run before any click, and a field whose bit is off keeps whatever it held from an
 * earlier show.
 */
using System;
using UnityEngine;
using UI;

public class DoubleButtonPopup : Popup
{
	public enum SetType
	{
		title = 0x1,
		description = 0x2,
		leftButtonEvent = 0x4,
		leftButtonText = 0x8,
		rightButtonEvent = 0x10,
		rightButtonText = 0x20,
		// The callers' other names for the same flags.
		TITLE = title,
		Title = title,
		DES = description,
		DESCRIPTION = description,
		DescText = description,
		Description = description,
		LeftBtn = leftButtonText,
		LeftAction = leftButtonEvent,
		RightBtn = rightButtonText,
		RightAction = rightButtonEvent,
		LEFT = leftButtonEvent | leftButtonText,
		LeftButton = LEFT,
		RIGHT = rightButtonEvent | rightButtonText,
		RightButton = RIGHT,
		/// <summary>
		/// ALL combines every bit from title to rightButtonText, which is 0x3F, so legacy callers
		/// get all six fields applied.
		/// </summary>
		ALL = title | description | LEFT | RIGHT,
		legacy = ALL,
		/// <summary>
		/// Asked for by the exit-game popup; no Parameter field goes with it and OnShow reads it
		/// for nothing.
		/// </summary>
		COLOR = 0x40,
		/// <summary>
		/// Asked for by the older hero screen's destroy question; no Parameter field goes with
		/// them and OnShow reads neither.
		/// </summary>
		CloseButton = 0x80,
		Icon = 0x100
	}

	public const string PATH = "DoubleButtonPopup";

	public class Parameter : PopupParameter
	{
		public Action leftButtonClickEvent;

		public Action rightButtonClickEvent;

		public string leftButtonText;

		public string rightButtonText;

		public string description;

		public string title;

		public Action closeButtonCallbackEvent;

		public SetType setType = BASIC_TYPE;

		/// <summary>
		/// BASIC_TYPE is 0x17: the callbacks, title and description are applied but neither button
		/// label is written, so both labels keep the text they already show.
		/// </summary>
		public const SetType BASIC_TYPE = SetType.title | SetType.description | SetType.leftButtonEvent | SetType.rightButtonEvent;

		public const SetType SET_BUTTON_TEXT = SetType.title | SetType.description | SetType.leftButtonEvent | SetType.leftButtonText | SetType.rightButtonEvent | SetType.rightButtonText;
	}

	[Serializable]
	protected class Panel
	{
		public UILabel LB_title;

		public UILabel LB_description;

		public UILabel LB_leftButtonText;

		public UILabel LB_rightButtonText;

		public UIButton BTN_leftButton;

		public UIButton BTN_rightButton;

		public UIButton BTN_closeButton;
	}

	private Action onLeftButtonClick;

	private Action onRightButtonClick;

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

	/// <summary>
	/// Works like OnLeftButtonClick but plays no sound.
	/// </summary>
	public void OnButtonClick()
	{
		if (onLeftButtonClick != null)
		{
			onLeftButtonClick();
		}
		UIManager.inst.ClosePopup(ID, null);
	}

	public void OnLeftButtonClick()
	{
		if (onLeftButtonClick != null)
		{
			onLeftButtonClick();
		}
		AudioManager.Instance.PlaySound("sfx_ui_comfirm");
		UIManager.inst.ClosePopup(ID, null);
	}

	public void OnRightButtonClick()
	{
		if (onRightButtonClick != null)
		{
			onRightButtonClick();
		}
		AudioManager.Instance.PlaySound("sfx_ui_cancel");
		UIManager.inst.ClosePopup(ID, null);
	}

	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// orgParam must be a DoubleButtonPopup.Parameter; the as-cast yields null for anything
		// else, and the next test then dereferences it.
		Parameter parameter = orgParam as Parameter;
		// Each test masks one bit. With BASIC_TYPE, 0x17 & 0x8 is 0, so the left-button text is
		// skipped.
		if ((parameter.setType & SetType.title) > 0)
		{
			panel.LB_title.text = parameter.title;
		}
		if ((parameter.setType & SetType.description) > 0)
		{
			panel.LB_description.text = parameter.description;
		}
		if ((parameter.setType & SetType.leftButtonEvent) > 0)
		{
			onLeftButtonClick = parameter.leftButtonClickEvent;
		}
		if ((parameter.setType & SetType.leftButtonText) > 0)
		{
			panel.LB_leftButtonText.text = parameter.leftButtonText;
		}
		if ((parameter.setType & SetType.rightButtonEvent) > 0)
		{
			onRightButtonClick = parameter.rightButtonClickEvent;
		}
		if ((parameter.setType & SetType.rightButtonText) > 0)
		{
			panel.LB_rightButtonText.text = parameter.rightButtonText;
		}
		// The close callback is not gated by a flag; leaving it unset stores null, and
		// OnCloseButtonClick then only closes.
		onCloseButtonClick = parameter.closeButtonCallbackEvent;
	}
}
