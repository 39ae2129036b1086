using System;
using UI;
using UnityEngine;

public class NetErrorBlocker : SystemBlocker
{
	/// <summary>
	/// Bit flags. Combining them shows several buttons at once.
	/// </summary>
	public enum ButtonState
	{
		YES_LEFT = 0x2,
		NO_RIGHT = 0x4,
		OK_CENTER = 0x8,
		/// <summary>
		/// A choice of two: the left and right buttons together, without the centre one.
		/// </summary>
		OK_Alternative = YES_LEFT | NO_RIGHT
	}

	public class Parameter : SystemBlockerParameter
	{
		public string title;

		public string message;

		/// <summary>
		/// Invoked by OnYesHandler and OnCenterHandler.
		/// </summary>
		public Action yesOrOkHandler_right;

		/// <summary>
		/// Invoked by OnNoHandler.
		/// </summary>
		public Action noHandler_left;

		public Action closeHandler;

		public string yesOrOklabel_left = "YES";

		public string nolabel_right = "NO";

		public ButtonState buttonState = ButtonState.OK_CENTER;
	}

	public UILabel title;

	public UILabel message;

	public UILabel leftlabel;

	public UILabel rightlabel;

	public UILabel centerlabel;

	public UIButton yesButton;

	public UIButton noButton;

	public UIButton okButton;

	private Parameter m_Parameter;

	public ButtonState buttonState = ButtonState.OK_CENTER;

	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);
		m_Parameter = (orgParam as Parameter);
		UpdateUI();
	}

	private void UpdateUI()
	{
		Vector3 localPosition = Vector3.zero;
		localPosition.z = -100f;
		base.transform.localPosition = localPosition;
		title.text = m_Parameter.title;
		message.text = m_Parameter.message;
		// The centre and left buttons both show yesOrOklabel_left.
		centerlabel.text = m_Parameter.yesOrOklabel_left;
		leftlabel.text = m_Parameter.yesOrOklabel_left;
		rightlabel.text = m_Parameter.nolabel_right;
		// Buttons are shown from the parameter's buttonState on each update.
		NGUITools.SetActive(yesButton.gameObject, (m_Parameter.buttonState & ButtonState.YES_LEFT) > 0);
		NGUITools.SetActive(noButton.gameObject, (m_Parameter.buttonState & ButtonState.NO_RIGHT) > 0);
		NGUITools.SetActive(okButton.gameObject, (m_Parameter.buttonState & ButtonState.OK_CENTER) > 0);
	}

	private void Close()
	{
		UIManager.inst.HideNetErrorBox();
	}

	/// <summary>
	/// The blocker hides first, then m_Parameter is cleared, then the handler runs. Each parameter
	/// set therefore serves one press, and the next OnShow must supply a new one.
	/// </summary>
	public void OnCloseHandler()
	{
		Close();
		Parameter param = m_Parameter;
		m_Parameter = null;
		if (param.closeHandler != null)
		{
			param.closeHandler();
		}
	}

	public void OnYesHandler()
	{
		Close();
		Parameter param = m_Parameter;
		m_Parameter = null;
		if (param.yesOrOkHandler_right != null)
		{
			param.yesOrOkHandler_right();
		}
	}

	public void OnNoHandler()
	{
		Close();
		Parameter param = m_Parameter;
		m_Parameter = null;
		if (param.noHandler_left != null)
		{
			param.noHandler_left();
		}
	}

	public void OnCenterHandler()
	{
		Close();
		Parameter param = m_Parameter;
		m_Parameter = null;
		if (param.yesOrOkHandler_right != null)
		{
			param.yesOrOkHandler_right();
		}
	}
}
