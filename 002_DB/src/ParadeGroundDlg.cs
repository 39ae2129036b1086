using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;

/// <summary>
/// The parade ground's army: a row a troop type with its count in the city against its count in all
/// (marches included), a row a trap type, and a bar a troop class with its share of the army, measured
/// against the largest class.
/// </summary>
public class ParadeGroundDlg : Dialog
{
	public UIGrid grid;
	public ParadeGroundDlgDetailSlot slotTemplate;
	/// <summary>
	/// One bar a troop class, in TroopType order from class_infantry to class_artyfar.
	/// </summary>
	public ParadeGroundTroopsPercentProgress[] classProgress;

	List<GameObject> rows = new List<GameObject>();

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		CityData city = PlayerData.inst.playerCityData;
		int[] classCounts = new int[classProgress.Length];
		int troopTotal = 0;
		foreach (KeyValuePair<string, int> troop in city.totalTroops.troops)
		{
			Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(troop.Key);
			if (unit == null || troop.Value <= 0)
			{
				continue;
			}
			ParadeGroundDlgDetailSlot slot = AddRow();
			if (unit.GetUnitType() == TroopType.class_trap)
			{
				slot.SetupTrap(troop.Key, troop.Value);
				continue;
			}
			slot.SetupTroop(troop.Key, city.cityTroops.GetTroopsCount(troop.Key), troop.Value);
			int index = unit.GetUnitTypeIndex();
			if (index < classCounts.Length)
			{
				classCounts[index] += troop.Value;
				troopTotal += troop.Value;
			}
		}
		grid.Reposition();

		float maxPercent = 0;
		for (int i = 0; i < classCounts.Length; i++)
		{
			maxPercent = Mathf.Max(maxPercent, Share(classCounts[i], troopTotal));
		}
		for (int i = 0; i < classProgress.Length; i++)
		{
			classProgress[i].Setup(maxPercent, Share(classCounts[i], troopTotal));
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		foreach (GameObject row in rows)
		{
			Destroy(row);
		}
		rows.Clear();
	}

	ParadeGroundDlgDetailSlot AddRow()
	{
		GameObject row = NGUITools.AddChild(grid.gameObject, slotTemplate.gameObject);
		row.SetActive(true);
		rows.Add(row);
		return row.GetComponent<ParadeGroundDlgDetailSlot>();
	}

	static float Share(int count, int total)
	{
		return total > 0 ? count / (float)total : 0;
	}
}
