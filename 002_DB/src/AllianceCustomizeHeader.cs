using System;
using UnityEngine;
using DB;

/// <summary>
/// A collapsible section of the alliance customize page for one setting of the player's alliance.
/// A tap on the header opens or closes its content; a subclass lays the content out in UpdatePanel
/// and fills it from the alliance in UpdateUI, which runs while the section is open. onChanged
/// tells the owner that the section's size changed.
/// </summary>
public class AllianceCustomizeHeader : MonoBehaviour
{
	public GameObject m_Content;

	public Action onChanged;

	private bool m_Expanded;

	public bool IsExpanded
	{
		get
		{
			return m_Expanded;
		}
	}

	protected AllianceData allianceData
	{
		get
		{
			return PlayerData.inst.allianceData;
		}
	}

	private void OnEnable()
	{
		Refresh();
	}

	public void OnHeaderClicked()
	{
		m_Expanded = !m_Expanded;
		Refresh();
	}

	private void Refresh()
	{
		UpdatePanel();
		if (m_Expanded)
		{
			UpdateUI();
		}
	}

	protected virtual void UpdatePanel()
	{
		m_Content.SetActive(m_Expanded);
		FireChangedEvent();
	}

	/// <summary>
	/// The header itself shows nothing of the alliance; subclasses fill their content here.
	/// </summary>
	protected virtual void UpdateUI()
	{
	}

	protected void FireChangedEvent()
	{
		if (onChanged != null)
		{
			onChanged();
		}
	}
}
