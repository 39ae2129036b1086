using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// The build menu of an empty city plot: one button for each kind of building that stands on
/// plots of the plot's zone (1 rural, 2 urban, after each kind's first level in the config). A
/// choice opens the construction of its first level on that plot; the hinted kind, if any, is
/// marked.
/// </summary>
public class ConstructionSelectDlg : Dialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public int zone;
		public GameObject targetPlot;
		public string buildingType;
	}

	private static readonly string[] PlotBuildings = new string[]
	{
		"farm", "lumber_mill", "mine", "house", "military_tent",
		"barracks", "stables", "range", "sanctum", "workshop", "forge", "marketplace", "storehouse",
		"hospital", "university", "embassy", "war_rally", "fortress", "wish_well",
	};

	public UIGrid grid;

	private GameObject _targetPlot;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		// Shown again without a parameter (back from a construction), it keeps its plot and buttons.
		if (param == null)
		{
			return;
		}
		_targetPlot = param.targetPlot;
		string zone = param.zone == 1 ? "rural" : "urban";

		for (int i = grid.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		foreach (string type in PlotBuildings)
		{
			BuildingInfo info = ConfigManager.inst.DB_Building.GetData(type, 1);
			if (info == null || info.City_Zone != zone)
			{
				continue;
			}
			AddButton(type, info, type == param.buildingType);
		}
		grid.Reposition();
	}

	private void AddButton(string type, BuildingInfo info, bool hinted)
	{
		GameObject go = new GameObject(type);
		go.transform.parent = grid.transform;
		go.transform.localScale = Vector3.one;
		UILabel label = go.AddComponent<UILabel>();
		label.text = Utils.XLAT(info.Building_LOC_ID);
		if (hinted)
		{
			go.AddComponent<Twinkler>().Twinkle(Twinkler.Mode.LOOP);
		}
		UIButton button = go.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(() => OnSelect(type)));
	}

	private void OnSelect(string type)
	{
		UIManager.inst.OpenDlg("BuildingConstruction", new BuildingConstruction.Parameter() { buildingid = type, tarLevel = 1, targetPlot = _targetPlot }, true, true, true);
	}
}
