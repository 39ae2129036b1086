using UnityEngine;

/// <summary>
/// Manage tab of the player's own alliance. Its buttons call the alliance dialog; the page shows
/// the officers' buttons to officers and up, and the leader's buttons to the leader alone.
/// </summary>
public class AllianceManagePage : MonoBehaviour
{
	public GameObject m_OfficerButtons;
	public GameObject m_LeaderButtons;

	public void ShowPage()
	{
		gameObject.SetActive(true);
		UpdatePage();
	}

	public void HidePage()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Follows the player's title, which alliance pushes may have changed.
	/// </summary>
	public void UpdatePage()
	{
		DB.AllianceData allianceData = PlayerData.inst.allianceData;
		DB.AllianceMemberData member = allianceData != null ? allianceData.members.Get(PlayerData.inst.uid) : null;
		int title = member != null ? member.title : 0;
		m_OfficerButtons.SetActive(title >= (int)AllianceManager.MemberTitle.officer);
		m_LeaderButtons.SetActive(Utils.IsR5Member());
	}
}
