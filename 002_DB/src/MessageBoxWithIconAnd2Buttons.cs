using System;
using UnityEngine;

/// <summary>
/// A message with an icon, a title, a second line of content and yes and no buttons, opened by
/// PopupManager; Initialize fills it. Either button runs its action, then closes the box.
/// </summary>
public class MessageBoxWithIconAnd2Buttons : PopupBase
{
	[SerializeField]
	private UILabel m_TitleLabel;

	[SerializeField]
	private UILabel m_ContentLabel;

	[SerializeField]
	private UILabel m_Content2Label;

	[SerializeField]
	private UILabel m_YesLabel;

	[SerializeField]
	private UILabel m_NoLabel;

	[SerializeField]
	private UITexture m_IconTexture;

	private Action m_OnYes;

	private Action m_OnNo;

	/// <summary>
	/// The texts are shown as given. An empty iconPath leaves the icon blank.
	/// </summary>
	public void Initialize(string title, string content, string content2, string yes, string no, Action onYes, Action onNo, string iconPath)
	{
		m_TitleLabel.text = title;
		m_ContentLabel.text = content;
		m_Content2Label.text = content2;
		m_YesLabel.text = yes;
		m_NoLabel.text = no;
		m_OnYes = onYes;
		m_OnNo = onNo;
		if (!string.IsNullOrEmpty(iconPath))
		{
			BuilderFactory.Instance.HandyBuild(m_IconTexture, iconPath, null, true);
		}
	}

	public void OnYes()
	{
		if (m_OnYes != null)
		{
			m_OnYes();
		}
		OnClose();
	}

	public void OnNo()
	{
		if (m_OnNo != null)
		{
			m_OnNo();
		}
		OnClose();
	}

	/// <summary>
	/// Closes the box and lets go of the icon it built.
	/// </summary>
	public void OnClose()
	{
		Close();
		BuilderFactory.Instance.Release(m_IconTexture);
	}
}
