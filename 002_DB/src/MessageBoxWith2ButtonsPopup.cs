using System;
using UnityEngine;
using UI;

/// <summary>
/// A message with a title and a left and a right button; the caller gives both labels and says
/// what each button does.
/// </summary>
public class MessageBoxWith2ButtonsPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public string titleString;

		public string contentString;

		public string leftLabelString;

		public string rightLabelString;

		/// <summary>
		/// May be null: the button then only closes the popup.
		/// </summary>
		public Action onLeftBtnClick;

		public Action onRightBtnClick;
	}

	public UILabel title;

	public UILabel content;

	public UILabel leftLabel;

	public UILabel rightLabel;

	private Parameter m_Parameter;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		title.text = m_Parameter.titleString;
		content.text = m_Parameter.contentString;
		leftLabel.text = m_Parameter.leftLabelString;
		rightLabel.text = m_Parameter.rightLabelString;
	}

	/// <summary>
	/// The popup closes before the action runs, so an action that opens another popup keeps it.
	/// </summary>
	public void OnLeftBtnClick()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.onLeftBtnClick != null)
		{
			m_Parameter.onLeftBtnClick();
		}
	}

	public void OnRightBtnClick()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.onRightBtnClick != null)
		{
			m_Parameter.onRightBtnClick();
		}
	}
}
