using System.Collections.Generic;
using UnityEngine;
using DB;

/// <summary>
/// A collapsed rank header of the alliance roster: the rank's icon and how many of its members
/// are online out of how many. Its button makes the owner expand the rank.
/// </summary>
public class AllianceMemberHeader : MonoBehaviour, IOnlineUpdateable
{
	public UISprite m_Icon;
	public UILabel m_Count;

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

	public void SetDetails(AllianceData alliance, int title, int online, int total)
	{
		m_Alliance = alliance;
		m_Title = title;
		m_Total = total;
		m_Icon.spriteName = AllianceUtilities.GetTitleIconPath(title);
		m_Count.text = string.Format("{0}/{1}", online, total);
	}

	public void UpdateOnlineStatus(List<long> onlineChannels)
	{
		m_Count.text = string.Format("{0}/{1}", CountOnline(m_Alliance, m_Title, onlineChannels), m_Total);
	}

	/// <summary>
	/// How many members of that title (those with status 0, as AllianceUtilities.CalculateMembers
	/// counts them) have their chat channel in onlineChannels.
	/// </summary>
	public static int CountOnline(AllianceData alliance, int title, List<long> onlineChannels)
	{
		int online = 0;
		foreach (AllianceMemberData member in alliance.members.datas.Values)
		{
			if (member.status != 0 || member.title != title)
			{
				continue;
			}
			UserData user = DBManager.inst.DB_User.Get(member.uid);
			if (user != null && onlineChannels.Contains(user.channelId))
			{
				++online;
			}
		}
		return online;
	}
}
