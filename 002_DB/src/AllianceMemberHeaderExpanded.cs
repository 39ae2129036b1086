using System;
using System.Collections.Generic;
using UnityEngine;
using DB;

/// <summary>
/// An expanded rank header of the alliance roster: the rank's icon, how many of its members are
/// online out of how many, and one row per member of the rank whose button hands the member to the
/// owner's callback. Its collapse button, a child, makes the owner collapse the rank.
/// </summary>
public class AllianceMemberHeaderExpanded : MonoBehaviour, IOnlineUpdateable
{
	public UISprite m_Icon;
	public UILabel m_Count;
	public UITable m_Table;
	public AllianceHighLordPanel m_MemberItem;

	private AllianceData m_Alliance;
	private int m_Title;
	private int m_Total;

	public int title
	{
		get
		{
			return m_Title;
		}
	}

	public void SetDetails(AllianceData alliance, int title, int online, int total, Action<AllianceMemberData> callback)
	{
		m_Alliance = alliance;
		m_Title = title;
		m_Total = total;
		m_Icon.spriteName = AllianceUtilities.GetTitleIconPath(title);
		m_Count.text = string.Format("{0}/{1}", online, total);

		foreach (AllianceMemberData member in alliance.members.datas.Values)
		{
			if (member.status != 0 || member.title != title)
			{
				continue;
			}
			GameObject go = Utils.DuplicateGOB(m_MemberItem.gameObject, m_Table.transform);
			go.GetComponent<AllianceHighLordPanel>().SetDetails(member, callback);
		}
		m_Table.Reposition();
	}

	public void UpdateOnlineStatus(List<long> onlineChannels)
	{
		m_Count.text = string.Format("{0}/{1}", AllianceMemberHeader.CountOnline(m_Alliance, m_Title, onlineChannels), m_Total);
	}
}
