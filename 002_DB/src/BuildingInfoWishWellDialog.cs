/*
 * Shows the wish well's level and its per-level resource amounts from the wish well config table,
 * and opens a more-info popup for the same building. OnShow looks up the city's wish well
 * building, centres the camera on the selected building, subscribes to job completion messages and
 * fills the labels. OnHide must drop that subscription. When a job with event type 30 or 31
 * completes for this building, the labels are rebuilt from its current level.
 */
using I2.Loc;

public class BuildingInfoWishWellDialog : UI.Dialog {
	public UILabel m_Level;
	public UIWidget m_Pivot;

	public UILabel m_Food;
	public UILabel m_Wood;
	public UILabel m_Ore;
	public UILabel m_Silver;
	public UILabel m_Gem;

	private CityManager.BuildingItem m_BuildingItem;

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		m_BuildingItem = CityManager.inst.GetBuildingFromType("wish_well");

		CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, m_Pivot, 0f);
		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);

		UpdateUI();
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
	}

	public void OnMoreInfoButtonPressed()
	{
		// The config key joins type and level, e.g. type wish_well at level 4 reads the row
		// "wish_well_4".
		string key = m_BuildingItem.mType + "_" + m_BuildingItem.mLevel;
		BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(key);

		BuildingInfoMoreInfoBasePopup.Parameter param = new BuildingInfoMoreInfoBasePopup.Parameter();
		param.info = buildingInfo;

		UI.UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", param);
	}

	private void OnJobCompleted(object result)
	{
		System.Collections.Hashtable locData = result as System.Collections.Hashtable;
		int eventType = 0;

		// Anything that is not a Hashtable with a numeric event_type is ignored. building_id is
		// read only after the type matches, and it must then be present and numeric.
		if (locData != null && locData.ContainsKey("event_type") && int.TryParse(locData["event_type"].ToString(), out eventType))
		{
			if (eventType == 30 || eventType == 31)
			{
				long buildingId = long.Parse(locData["building_id"].ToString());
				if (buildingId == m_BuildingItem.mID)
				{
					UpdateUI();
				}
			}
		}
	}

	private void UpdateUI()
	{
		// The second number is fixed at 30, so level 7 shows "7/30".
		m_Level.text = string.Format("{0}/{1}", m_BuildingItem.mLevel, 30);

		WishWellData wishWellData = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(m_BuildingItem.mLevel);

		m_Food.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_food", false), wishWellData.Food);
		m_Wood.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_wood", false), wishWellData.Wood);
		m_Ore.text  = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_ore", false), wishWellData.Ore);
		m_Silver.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_silver", false), wishWellData.Silver);
		m_Gem.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_free_wishes", false), wishWellData.FreeGem);
	}
}
