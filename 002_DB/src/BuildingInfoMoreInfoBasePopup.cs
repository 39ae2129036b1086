using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The "more info" popup of a building: its name and description, then one row a level, from 1 up
/// to the last level in the config, with the level's first benefit and its power.
/// </summary>
public class BuildingInfoMoreInfoBasePopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public BuildingInfo info;
	}

	public UILabel mTitle;
	public UILabel mDescription;
	public UILabel mBenefitName;
	public GameObject mStatsItemPrefab;

	private List<GameObject> items = new List<GameObject>();

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		ToShow((orgParam as Parameter).info);
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}

	/// <summary>
	/// Rows stack down from the template row, one row height apart; the rows of an earlier showing
	/// are destroyed first. A building without a first benefit shows an empty benefit column.
	/// </summary>
	private void ToShow(BuildingInfo info)
	{
		foreach (GameObject oldItem in items)
		{
			GameObject.Destroy(oldItem);
		}
		items.Clear();

		mTitle.text = Utils.XLAT(info.Building_LOC_ID);
		mDescription.text = Utils.XLAT(info.Type + "_description");

		PropertyDefinition benefit = string.IsNullOrEmpty(info.Benefit_ID_1) ? null : ConfigManager.inst.DB_Properties[int.Parse(info.Benefit_ID_1)];
		mBenefitName.text = benefit == null ? string.Empty : benefit.Name;

		float ypos = mStatsItemPrefab.transform.localPosition.y;
		float offset = mStatsItemPrefab.GetComponent<UIWidget>().height;
		for (int level = 1; ; level++)
		{
			BuildingInfo levelInfo = ConfigManager.inst.DB_Building.GetData(info.Type, level);
			if (levelInfo == null)
			{
				break;
			}

			GameObject go = Utils.DuplicateGOB(mStatsItemPrefab);
			go.SetActive(true);
			Utils.SetLPY(go, ypos);
			ypos -= offset;

			string benefitValue = benefit == null ? string.Empty : benefit.ConvertToDisplayString(levelInfo.Benefit_Value_1);
			go.GetComponent<BuildInfoResourceStatItem>().SetDetails(benefitValue, levelInfo.Power, level);
			items.Add(go);
		}
	}
}
