using System;
using UnityEngine;
using UI;
using DB;

/// <summary>
/// The rank header of a member list: the collapsed header or the expanded one with a row per
/// member of that title. Its expand and collapse buttons switch between the two, then tell the
/// owner, whose table lays the headers out again. A member row's info button opens that lord's
/// profile.
/// </summary>
public class AllianceRankHeader : MonoBehaviour, IAllianceRankHeader
{
	public AllianceMemberHeader m_Collapsed;
	public AllianceMemberHeaderExpanded m_Expanded;

	private AllianceData m_Alliance;
	private int m_Title;
	private Action m_OnClicked;

	public void SetData(AllianceData allianceData, int title, bool expand, Action onClicked)
	{
		m_Alliance = allianceData;
		m_Title = title;
		m_OnClicked = onClicked;
		int online = 0;
		int total = 0;
		// Counted as AllianceUtilities.CalculateMembers counts them: members with status 0.
		foreach (AllianceMemberData member in allianceData.members.datas.Values)
		{
			if (member.status != 0 || member.title != title)
			{
				continue;
			}
			++total;
			UserData user = DBManager.inst.DB_User.Get(member.uid);
			if (user != null && user.online)
			{
				++online;
			}
		}
		m_Collapsed.gameObject.SetActive(!expand);
		m_Expanded.gameObject.SetActive(expand);
		if (expand)
		{
			// The expanded header adds its rows to its table, so the rows of an earlier expand go.
			foreach (Transform row in m_Expanded.m_Table.transform)
			{
				row.parent = null;
				Destroy(row.gameObject);
			}
			m_Expanded.SetDetails(allianceData, title, online, total, OnMemberInfo);
		}
		else
		{
			m_Collapsed.SetDetails(allianceData, title, online, total);
		}
	}

	public void OnExpandClicked()
	{
		SetData(m_Alliance, m_Title, true, m_OnClicked);
		m_OnClicked();
	}

	public void OnCollapseClicked()
	{
		SetData(m_Alliance, m_Title, false, m_OnClicked);
		m_OnClicked();
	}

	private void OnMemberInfo(AllianceMemberData member)
	{
		UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter { uid = member.uid }, true, true, true);
	}
}
