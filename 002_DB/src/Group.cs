using System.Collections.Generic;

/// <summary>
/// The item slots of one list, of which one at most is selected: selecting a member clears the
/// mark of every other.
/// </summary>
public class Group
{
	private List<HeroItemSlot> m_Members = new List<HeroItemSlot>();

	public void AddMember(HeroItemSlot member)
	{
		if (!m_Members.Contains(member))
		{
			m_Members.Add(member);
		}
	}

	public void Select(HeroItemSlot member)
	{
		for (int i = 0; i < m_Members.Count; i++)
		{
			m_Members[i].SetSelected(m_Members[i] == member);
		}
	}

	/// <summary>
	/// Forgets every member, as when the list's slots are destroyed.
	/// </summary>
	public void ClearMembers()
	{
		m_Members.Clear();
	}
}
