using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

/// <summary>
/// Members tab of the player's own alliance: the members grouped by rank, one collapsible header
/// per rank, the leader's first and expanded.
/// </summary>
public class AllianceMemberPage : MonoBehaviour
{
	public UIScrollView m_ScrollView;
	public UITable m_Table;
	public GameObject m_HeaderPrefab;

	private List<IAllianceRankHeader> m_HeaderList = new List<IAllianceRankHeader>();

	/// <summary>
	/// Fetches the member info, then builds the headers; showing a visible page does nothing.
	/// </summary>
	public void ShowPage()
	{
		if (gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(true);

		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (bool ret, object data) =>
		{
			// The page may have been hidden before the reply came.
			if (gameObject.activeSelf)
			{
				InitializePage();
			}
		}, true);
	}

	public void HidePage()
	{
		ClearData();
		gameObject.SetActive(false);
	}

	private void ClearData()
	{
		foreach (IAllianceRankHeader header in m_HeaderList)
		{
			header.gameObject.transform.parent = null;
			Destroy(header.gameObject);
		}
		m_HeaderList.Clear();
	}

	private void InitializePage()
	{
		ClearData();
		AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
		if (allianceData == null)
		{
			return;
		}
		// The same ranks, in the same order, as another alliance's member list shows.
		AddRankHeader(allianceData, (int)AllianceManager.MemberTitle.leader, true);
		AddRankHeader(allianceData, 4, false);
		AddRankHeader(allianceData, 3, false);
		AddRankHeader(allianceData, 2, false);
		AddRankHeader(allianceData, 1, false);

		m_Table.Reposition();
		m_ScrollView.ResetPosition();
	}

	private void AddRankHeader(AllianceData allianceData, int title, bool expand)
	{
		GameObject go = Utils.DuplicateGOB(m_HeaderPrefab, m_Table.transform);
		go.SetActive(true);
		IAllianceRankHeader header = go.GetComponent(typeof(IAllianceRankHeader)) as IAllianceRankHeader;
		header.SetData(allianceData, title, expand, OnHeaderClicked);
		m_HeaderList.Add(header);
	}

	private void OnHeaderClicked()
	{
		// Expanding or collapsing changes a header's height, so the table is laid out again.
		m_Table.Reposition();
	}
}
