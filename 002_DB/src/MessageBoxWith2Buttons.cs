using System;
using UnityEngine;
using UI;

/// <summary>
/// A message with a title and yes and no buttons; the caller says what each button does.
/// </summary>
public class MessageBoxWith2Buttons : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public string title;

		public string content;

		/// <summary>
		/// The button labels; left null, the labels keep the view's own text.
		/// </summary>
		public string yes;

		public string no;

		/// <summary>
		/// May be null: the button then only closes the box.
		/// </summary>
		public Action yesCallback;

		public Action noCallback;
	}

	public UILabel title;

	public UILabel content;

	public UILabel yes;

	public UILabel no;

	private Parameter m_Parameter;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		title.text = m_Parameter.title;
		content.text = m_Parameter.content;
		if (m_Parameter.yes != null)
		{
			yes.text = m_Parameter.yes;
		}
		if (m_Parameter.no != null)
		{
			no.text = m_Parameter.no;
		}
	}

	/// <summary>
	/// The box closes before the callback runs, so a callback that opens another popup keeps it.
	/// </summary>
	public void OnYesPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.yesCallback != null)
		{
			m_Parameter.yesCallback();
		}
	}

	public void OnNoPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.noCallback != null)
		{
			m_Parameter.noCallback();
		}
	}
}
