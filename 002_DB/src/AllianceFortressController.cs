using UnityEngine;
using DB;

/// <summary>
/// The component on the fortress tile prefab. The body shows as a foundation while the fortress is
/// unfinished or being built and as the finished fortress otherwise; one status icon at most shows
/// the work going on (building, repairing, demolishing) or the damage (broken). The flags are green
/// when the fortress belongs to the player's alliance and red otherwise, as the fortress border is.
/// The map feeds it the tile's data, the war list the fortress row, the placing preview the
/// alliance that places it.
/// </summary>
public class AllianceFortressController : MonoBehaviour
{
	public GameObject m_Foundation;
	public GameObject m_Fortress;
	public GameObject m_BuildingIcon;
	public GameObject m_RepairingIcon;
	public GameObject m_DemolishingIcon;
	public GameObject m_BrokenIcon;
	public SpriteRenderer[] m_Flags;
	/// <summary>
	/// The renderers that are not sprites (effects, text); the tile sets its sprites itself.
	/// </summary>
	public Renderer[] m_Renderers;

	public void SetSortingLayerID(int sortingLayerID)
	{
		if (m_Renderers == null)
			return;
		for (int i = 0; i < m_Renderers.Length; i++)
		{
			if (m_Renderers[i])
				m_Renderers[i].sortingLayerID = sortingLayerID;
		}
	}

	public void UpdateUI(TileData tileData)
	{
		AllianceFortressData fortressData = tileData.FortressData;
		ShowState(fortressData != null ? fortressData.State : string.Empty);
		ShowOwner(tileData.AllianceID);
	}

	/// <summary>
	/// A null row (the fortress has gone from the DB) shows the finished body with no status icon
	/// and red flags.
	/// </summary>
	public void UpdateForWarList(AllianceFortressData fortressData)
	{
		ShowState(fortressData != null ? fortressData.State : string.Empty);
		ShowOwner(fortressData != null ? fortressData.allianceId : 0);
	}

	/// <summary>
	/// The preview of a fortress not yet placed: a foundation in the colours of the alliance given.
	/// </summary>
	public void Reset(AllianceData allianceData)
	{
		ShowState(AllianceFortressData.STATE_UNCOMPLETE);
		ShowOwner(allianceData != null ? allianceData.allianceId : 0);
	}

	private void ShowState(string state)
	{
		bool unfinished = state == AllianceFortressData.STATE_UNCOMPLETE || state == "building";
		SetActive(m_Foundation, unfinished);
		SetActive(m_Fortress, !unfinished);
		SetActive(m_BuildingIcon, state == "building");
		SetActive(m_RepairingIcon, state == "repairing");
		SetActive(m_DemolishingIcon, state == "demolishing");
		SetActive(m_BrokenIcon, state == "broken");
	}

	/// <summary>
	/// Alliance id 0 means none, which gives red.
	/// </summary>
	private void ShowOwner(long allianceId)
	{
		if (m_Flags == null)
			return;
		long playerAllianceId = PlayerData.inst.allianceId;
		Color color = (allianceId != 0 && allianceId == playerAllianceId) ? Color.green : Color.red;
		for (int i = 0; i < m_Flags.Length; i++)
		{
			if (m_Flags[i])
				m_Flags[i].color = color;
		}
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go)
			go.SetActive(active);
	}
}
