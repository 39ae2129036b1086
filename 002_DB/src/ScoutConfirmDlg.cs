/*
 * Confirmation dialog for scouting a map coordinate. OnShow saves the target in data, looks up the
 * tile, and fills the title by tile type, the target name (with the alliance acronym where there
 * is one), the coordinates, the food cost and the scout travel time. A city under a peace shield
 * instead gets a warning popup that returns to the previous dialog. The scout button compares the
 * player's food with CalcScoutSilver and then either starts the scout march or shows a warning;
 * the dialog closes in both cases.
 */
using UnityEngine;
using UI;

public class ScoutConfirmDlg : UI.Dialog {
	public class Parameter : DialogParameter {
		public Coordinate targetLoaction;
	}

	/// <summary>
	/// Keeps the target between OnShow and OnScoutButtonClick, which has no parameter of its own.
	/// </summary>
	protected struct Data {
		public Coordinate targetLocation;
	}

	[System.Serializable]
	protected class Panel
	{
		public UILabel title;
		public UILabel targetName;
		public UILabel targetCoordinateK;
		public UILabel targetCoordinateX;
		public UILabel targetCoordinateY;
		public UILabel cost;
		public UILabel time;
	}

	Data data;

	[SerializeField]
	Panel panel;

	#region UI.Dialog implementation
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		var param = orgParam as Parameter;
		// Without a Parameter nothing is set, and data keeps its previous target.
		if (param == null)
			return;

		data.targetLocation = param.targetLoaction;

		var tile = PVPMapData.Instance.GetReferenceAt(param.targetLoaction);
		// With no tile reference at the target, the labels are left as they were, although the
		// target has already been stored in data.
		if( tile == null )
			return;

		// Title
		switch(tile.TileType)
		{
		case TileType.City:
			panel.title.text = string.Format("{0}'s city", tile.UserData.userName);
			break;
		case TileType.Camp:
			panel.title.text = I2.Loc.ScriptLocalization.Get("march_send_march_aim_type_uppercase_monster_camp");
			break;
		case TileType.Resource1:
			panel.title.text = I2.Loc.ScriptLocalization.Get("march_send_march_aim_type_uppercase_food");
			break;
		case TileType.Resource2:
			panel.title.text = I2.Loc.ScriptLocalization.Get("march_send_march_aim_type_uppercase_wood");
			break;
		case TileType.Resource3:
			panel.title.text = I2.Loc.ScriptLocalization.Get("march_send_march_aim_type_uppercase_ore");
			break;
		case TileType.Resource4:
			panel.title.text = I2.Loc.ScriptLocalization.Get("march_send_march_aim_type_uppercase_silver");
			break;
        case TileType.AllianceFortress:
            panel.title.text = I2.Loc.ScriptLocalization.Get("march_uppercase_scout_title");
            break;
		default:
			panel.title.text = string.Empty;
			break;
		}

		// Target Name
		var allianceData = DB.DBManager.inst.DB_Alliance.Get(tile.AllianceID);
		var fortData = tile.FortressData;
		// A fortress shows "(ACR)Name", or the localized default name when its Name is empty, and
		// only when its alliance record is found. Other tiles show "[ACR]user" when the owner has
		// an alliance, or the bare user name when not.
		if (fortData != null)
		{
			if (allianceData != null)
				panel.targetName.text = string.Format("({0}){1}", allianceData.allianceAcronym, string.IsNullOrEmpty(fortData.Name) ? Utils.XLAT("alliance_fortress_name") : fortData.Name);
		}
		else if(allianceData != null)
			panel.targetName.text = string.Format("[{0}]{1}", allianceData.allianceAcronym, tile.UserData.userName);
		else
			panel.targetName.text = tile.UserData.userName;

		// Target Coordinate
		panel.targetCoordinateK.text = param.targetLoaction.K.ToString();
		panel.targetCoordinateX.text = param.targetLoaction.X.ToString();
		panel.targetCoordinateY.text = param.targetLoaction.Y.ToString();

		// Cost
		panel.cost.text = CalcScoutSilver() .ToString();
		// Travel time is computed from the player's own city location to the target.
		panel.time.text = Utils.FormatTime(DB.MarchData.CalcScoutTime(PlayerData.inst.CityData.Location, param.targetLoaction), false);

		if (tile.TileType == TileType.City)
		{
			var cityData = DB.DBManager.inst.DB_City.Get(tile.CityID);
			if (cityData != null)
			{
				// A nonzero peaceShieldJobId is treated as an active shield. Both the button and
				// the close callback go back to the previous dialog, and the return skips nothing,
				// since this check runs last.
				if (cityData.peaceShieldJobId != 0)
				{
					UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
					{
						title = Utils.XLAT("id_uppercase_warning"),
						description = Utils.XLAT("peace_shield_scout_fail_description"),
						buttonClickEvent = () =>
						{
							UIManager.inst.BackToPreDlg();
						},
						closeButtonCallbackEvent = () =>
						{
							UIManager.inst.BackToPreDlg();
						}
					});
					return;
				}
			}
		}
	}
	#endregion

	#region Button callbacks
	public void OnCloseButtonClick ()
	{
		UI.UIManager.inst.CloseDlg();
	}

	public  void OnScoutButtonClick ()
	{
		// The cost from CalcScoutSilver is compared against the city's current FOOD resource.
		if( PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD) < CalcScoutSilver() )
		{
			UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter(){ title="Warning", description = "No enough food", buttonClickEvent  = null });
		}
		else
		{
			GameEngine.Instance.marchSystem.StartScout( data.targetLocation );
		}
		// Runs on both branches, so the dialog closes whether or not the scout started.
		UI.UIManager.inst.CloseDlg();
	}
	#endregion

	/// <summary>
	/// Cost is stronghold_level ^ c2 * c1 + c3, truncated to int. For example, level 10 with c2 =
	/// 2, c1 = 0.5 and c3 = 100 gives 100 * 0.5 + 100 = 150.
	/// </summary>
	public int CalcScoutSilver()
	{
		return (int)(Mathf.Pow(PlayerData.inst.playerCityData.buildings.level_stronghold,  (float)ConfigManager.inst.DB_GameConfig.GetData("scout_cost_food_c2").Value) * ConfigManager.inst.DB_GameConfig.GetData("scout_cost_food_c1").Value + ConfigManager.inst.DB_GameConfig.GetData("scout_cost_food_c3").Value);
	}
}
