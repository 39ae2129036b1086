/*
 * Wish well controller: loads a bubble template, listens for wish-well data updates and asks the
 * server for that data whenever some wish well has a level above zero. A bubble is created above
 * the building while the payload reports gems above zero and is removed otherwise. OnChanged
 * re-requests the data only when the highest wish-well level has changed.
 */
using DB;
using UI;
using UnityEngine;

public class BuildingControllerWishWell : BuildingControllerNew
{
	private const string WISH_WELL_PATH = "Prefab/City/CollectionWishUI";

	private GameObject m_Template;

	private GameObject m_WishButton;

	private int m_CurrentLevel;

	private void Start()
	{
		m_Template = AssetManager.Instance.HandyLoad("Prefab/City/CollectionWishUI", null) as GameObject;
		WishWellPayload.Instance.onWishWellDataUpdated += OnWishWellDataUpdated;
		m_CurrentLevel = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
		RequestWishWellData();
	}

	private void OnDestroy()
	{
		WishWellPayload.Instance.onWishWellDataUpdated -= OnWishWellDataUpdated;
	}

	public override void AddActionButton(ref System.Collections.Generic.List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);
		ftl.Add(CCBPair["wish"]);
	}

	private void OnWishWellDataUpdated()
	{
		if (WishWellPayload.Instance.gems > 0)
		{
			// Creates the bubble only once; later updates with gems keep the existing one.
			if (!m_WishButton)
			{
				m_WishButton = Object.Instantiate(m_Template);
				m_WishButton.transform.parent = base.transform;
				m_WishButton.transform.localPosition = new Vector3(0f, 50f, 0f);
				m_WishButton.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
			}
		}
		else if ((bool)m_WishButton)
		{
			m_WishButton.SetActive(false);
			// Detaching takes the bubble out of the hierarchy at once, since Object.Destroy only
			// takes effect at the end of the frame.
			m_WishButton.transform.parent = null;
			Object.Destroy(m_WishButton);
			m_WishButton = null;
		}
	}

	private void OnHandlePayload(bool ret, object data)
	{
		// A failed request leaves the payload unchanged, so no update event is expected.
		if (ret)
		{
			WishWellPayload.Instance.Decode(data);
		}
	}

	private void RequestWishWellData()
	{
		int highestBuildingLevelFor = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
		// No request is sent while no wish well has a level above zero.
		if (highestBuildingLevelFor > 0)
		{
			HubPort port = MessageHub.inst.GetPortByAction("Wishing:loadData");
			port.SendLoader(null, OnHandlePayload, true, false);
		}
	}

	public override void OnChanged()
	{
		base.OnChanged();
		int highestBuildingLevelFor = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
		if (m_CurrentLevel != highestBuildingLevelFor)
		{
			m_CurrentLevel = highestBuildingLevelFor;
			RequestWishWellData();
		}
	}
}
