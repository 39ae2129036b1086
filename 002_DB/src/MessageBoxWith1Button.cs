using System;
using UnityEngine;
using UI;

/// <summary>
/// A message with a title and a single okay button; the caller says what the button does.
/// </summary>
public class MessageBoxWith1Button : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public string Title;

		public string Content;

		public string Okay;

		/// <summary>
		/// May be null: the button then only closes the box.
		/// </summary>
		public Action OkayCallback;
	}

	public UILabel title;

	public UILabel content;

	public UILabel okay;

	private Parameter m_Parameter;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = orgParam as Parameter;
		title.text = m_Parameter.Title;
		content.text = m_Parameter.Content;
		okay.text = m_Parameter.Okay;
	}

	/// <summary>
	/// The box closes before the callback runs, so a callback that opens another popup keeps it.
	/// </summary>
	public void OnOkayPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
		if (m_Parameter.OkayCallback != null)
			m_Parameter.OkayCallback();
	}
}
