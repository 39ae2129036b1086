/*
 * Builds a table from button name to circle-button parameters (sprite, label key, callback,
 * enabled flag) for the kingdom map's touch circle. The table is built once for the static
 * instance unless Create is called. The callbacks capture no tile: each one reads the map's
 * current SelectedTile, or the touch circle's march, at the moment it is pressed, so one table
 * serves every tile. Most callbacks open a dialog or popup, send a request, or ask the march
 * system for a recall. The march buttons share OpenMarchDialog, which copies the tile's location,
 * owner and city into the march dialog's parameters.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

/// <summary>
/// Lazily built table of the buttons of the kingdom touch circle, keyed by action name. A tile
/// button acts on the tile selected on the kingdom map; a troop button acts on the march the circle
/// is opened on.
/// </summary>
public class KingdomCircleBtnCollection
{
	private const string MARCH_DIALOG = "MarchAllocDlg_Dragon";

	/// <summary>
	/// Created on first access to Instance, which also fills the table through Init.
	/// </summary>
	private static KingdomCircleBtnCollection _instance = null;

	private Dictionary<string, CityCircleBtnPara> circleBtnPair = new Dictionary<string, CityCircleBtnPara>();

	public static KingdomCircleBtnCollection Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new KingdomCircleBtnCollection();
				_instance.Init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Returns the live dictionary, so a change a caller makes to it shows for every user of the
	/// collection.
	/// </summary>
	public Dictionary<string, CityCircleBtnPara> CircleBtnPair
	{
		get { return circleBtnPair; }
	}

	/// <summary>
	/// Builds the table again from scratch.
	/// </summary>
	public void Create()
	{
		// Clearing first is required, because Init adds with Dictionary.Add, which throws on a key
		// that already exists.
		circleBtnPair.Clear();
		Init();
	}

	private void Init()
	{
		// Empty terrain and the wonder tree take a city or a camp; mountains and water show the same
		// two buttons switched off.
		Add("teleport", "icon_teleport", "id_teleport", OnTeleport, true);
		Add("teleport2Mountain", "icon_teleport", "id_teleport", OnTeleport, false);
		Add("teleport2Water", "icon_teleport", "id_teleport", OnTeleport, false);
		Add("inviteTeleport", "icon_invite_teleport", "id_invite_teleport", OnInviteTeleport, true);
		Add("occupyTile", "icon_encamp", "id_encamp", OnOccupyTile, true);
		Add("occupyMountain", "icon_encamp", "id_encamp", OnOccupyTile, false);
		Add("occupyWater", "icon_encamp", "id_encamp", OnOccupyTile, false);
		Add("occupyWonder", "icon_kingdom_attack", "id_attack", OnOccupyWonder, true);

		// Profile and boost open their dialogs with no parameter object; the selected tile is not
		// passed to them.
		Add("ownerProfile", "icon_kingdom_profile", "id_profile", OnOwnerProfile, true);
		Add("ownerBoost", "icon_kingdom_city_boost", "id_city_buff", OnOwnerBoost, true);
		Add("enter_city", "icon_kingdom_enter_city", "id_enter_city", OnEnterCity, true);
		Add("allyReinforce", "icon_reinforce", "id_reinforce", OnAllyReinforce, true);
		Add("allyTradeKingdom", "icon_trading", "id_market", OnAllyTrade, true);

		// The scout buttons for a city and for a camp share one handler, and both attack keys go
		// to OnAttack, which picks the attack kind from the tile.
		Add("enemyScout", "icon_kingdom_scout", "id_scout", OnScout, true);
		Add("enemyRally", "icon_rally", "id_rally", OnRally, true);
		Add("enemyAttack", "icon_kingdom_attack", "id_attack", OnAttack, true);
		Add("enemyEncampScout", "icon_kingdom_scout", "id_scout", OnScout, true);
		Add("enemyEncampAttack", "icon_kingdom_attack", "id_attack", OnAttack, true);

		Add("encampInfo", "icon_fort_view", "id_view_details", OnTileMarchInfo, true);
		Add("allyEncampInfo", "icon_fort_view", "id_view_details", OnTileMarchInfo, true);
		// Both recall keys recall the march recorded on the selected tile.
		Add("encampRecall", "icon_recall", "id_recall", OnTileMarchRecall, true);
		Add("troopcallback", "icon_recall", "id_recall", OnTileMarchRecall, true);

		Add("resTileInfo", "icon_fort_view", "id_view_details", OnResourceTileInfo, true);
		Add("gatherresource", "icon_gather", "id_gather", OnGather, true);

		// The GVE and fortress handlers call PVPSystem directly. The guard, build and repair keys
		// all run ReinforceCurTile.
		Add("gveCampInfo", "icon_fort_info", "id_info", () => PVPSystem.inst.Map.OnShowGveInfo(), true);
		Add("gveFallenKnight", "icon_fallen_knight", "id_fallen_knight", () => PVPSystem.inst.Map.OnShowFallenKnight(), true);
		Add("gveCampAttack", "icon_kingdom_attack", "id_attack", () => PVPSystem.inst.Map.OnGveAttack(), true);

		Add("guardfortress", "icon_fort_guard", "id_garrison", () => PVPSystem.inst.ReinforceCurTile(), true);
		Add("buildfortress", "icon_fort_build", "id_build", () => PVPSystem.inst.ReinforceCurTile(), true);
		Add("repairfortress", "icon_fort_repair", "id_repair", () => PVPSystem.inst.ReinforceCurTile(), true);
		Add("fortresstroopcallback", "icon_recall", "id_recall", OnFortressTroopRecall, true);
		Add("demolishfortress", "icon_fort_demolish", "id_demolish", () => PVPSystem.inst.Map.OnTakeBackFortress(), true);

		// The buttons of a troop circle.
		Add("troopSpeedup", "icon_city_speedup", "march_speedup", OnTroopSpeedup, true);
		Add("troopRecall", "icon_recall", "id_recall", OnTroopRecall, true);
		Add("troopInfo", "icon_fort_view", "id_view_details", OnTroopInfo, true);
	}

	/// <summary>
	/// Every button uses the Gui_2 atlas, and each callback is wrapped in a new EventDelegate. A
	/// repeated key throws.
	/// </summary>
	private void Add(string key, string spriteName, string locKey, EventDelegate.Callback action, bool enable)
	{
		circleBtnPair.Add(key, new CityCircleBtnPara(AtlasType.Gui_2, spriteName, locKey, new EventDelegate(action), enable));
	}

	/// <summary>
	/// Read when a button is pressed, so a handler acts on whatever tile is selected at that
	/// moment.
	/// </summary>
	private static TileData SelectedTile
	{
		get { return PVPSystem.inst.Map.SelectedTile; }
	}

	private static void OpenMarchDialog(MarchAllocDlg.MarchType marchType, TileData tile)
	{
		MarchAllocDlg.Parameter param = new MarchAllocDlg.Parameter();
		param.marchType = marchType;
		param.location = tile.Location;
		param.targetUid = tile.OwnerID;
		param.targetCityId = tile.CityID;
		// Only a rally march sets isRally. E.g. reinforce passes the same location, owner and city
		// with isRally false.
		param.isRally = marchType == MarchAllocDlg.MarchType.startRally;
		UIManager.inst.OpenDlg(MARCH_DIALOG, param, true, true, true);
	}

	/// <summary>
	/// Shows the march system's warning for a failed check; true when the check passed.
	/// </summary>
	private static bool CheckMarch(March.MarchSystem.LocalMarchCheckType result)
	{
		if (result == March.MarchSystem.LocalMarchCheckType.successed)
		{
			return true;
		}
		UIManager.inst.toast.Show(GameEngine.Instance.marchSystem.GetCheckTypeMsg(result));
		return false;
	}

	private void OnTeleport()
	{
		PVPSystem.inst.Map.EnterTeleportMode(SelectedTile.Location, TeleportMode.ADVANCE_TELEPORT);
	}

	private void OnInviteTeleport()
	{
		Coordinate location = SelectedTile.Location;
		// The request names the player's alliance and the tile's k, x and y. No callback is given,
		// so the reply is not handled here.
		Hashtable postData = new Hashtable();
		postData["alliance_id"] = PlayerData.inst.allianceId;
		postData["k"] = location.K;
		postData["x"] = location.X;
		postData["y"] = location.Y;
		MessageHub.inst.GetPortByAction(PortType.ALLIANCE_INVITE_TELEPORT).SendRequest(postData, null, true);
	}

	private void OnOccupyTile()
	{
		OpenMarchDialog(MarchAllocDlg.MarchType.encamp, SelectedTile);
	}

	private void OnOccupyWonder()
	{
		OpenMarchDialog(MarchAllocDlg.MarchType.miniWonderAttack, SelectedTile);
	}

	private void OnOwnerProfile()
	{
		UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg", null, true, true, true);
	}

	private void OnOwnerBoost()
	{
		UIManager.inst.OpenDlg("Boost/BoostMenu", null, true, true, true);
	}

	private void OnEnterCity()
	{
		UIManager.inst.publicHUD.OnCityViewBtnPressed();
	}

	private void OnAllyReinforce()
	{
		TileData tile = SelectedTile;
		// The dialog opens only when CanReinforce succeeds for the tile; otherwise the toast from
		// CheckMarch is all the player sees.
		if (CheckMarch(GameEngine.Instance.marchSystem.CanReinforce(tile.Location)))
		{
			OpenMarchDialog(MarchAllocDlg.MarchType.reinforce, tile);
		}
	}

	private void OnAllyTrade()
	{
		PVPSystem.inst.Map.OnTrade();
	}

	private void OnScout()
	{
		UIManager.inst.OpenDlg("ScoutConfirmDlg", new ScoutConfirmDlg.Parameter
		{
			targetLoaction = SelectedTile.Location
		}, true, true, true);
	}

	private void OnRally()
	{
		TileData tile = SelectedTile;
		if (CheckMarch(GameEngine.Instance.marchSystem.CanRally(tile.Location)))
		{
			OpenMarchDialog(MarchAllocDlg.MarchType.startRally, tile);
		}
	}

	/// <summary>
	/// The attack's kind follows what stands on the tile: a city, a camp, a gathering march or a
	/// fortress.
	/// </summary>
	private void OnAttack()
	{
		TileData tile = SelectedTile;
		MarchAllocDlg.MarchType marchType;
		// E.g. a Resource3 tile gives gatherAttack. Any type not listed, including a plain city,
		// falls to cityAttack.
		switch (tile.TileType)
		{
			case TileType.Camp:
				marchType = MarchAllocDlg.MarchType.encampAttack;
				break;
			case TileType.Resource1:
			case TileType.Resource2:
			case TileType.Resource3:
			case TileType.Resource4:
				marchType = MarchAllocDlg.MarchType.gatherAttack;
				break;
			case TileType.AllianceFortress:
				marchType = MarchAllocDlg.MarchType.fortressAttack;
				break;
			default:
				marchType = MarchAllocDlg.MarchType.cityAttack;
				break;
		}
		OpenMarchDialog(marchType, tile);
	}

	private void OnTileMarchInfo()
	{
		// The tile info button and the troop info button open the same popup: one with the
		// selected tile's march id, the other with the circle's march id.
		UIManager.inst.OpenPopup("MarchDetailPopUp", new MarchDetailPopUp.Parameter
		{
			marchId = SelectedTile.MarchID
		});
	}

	private void OnTileMarchRecall()
	{
		GameEngine.Instance.marchSystem.Recall(SelectedTile.MarchID);
	}

	private void OnResourceTileInfo()
	{
		UIManager.inst.OpenDlg("ResourceTileDlg", new ResourceTileDlg.Parameter
		{
			location = SelectedTile.Location
		}, true, true, true);
	}

	private void OnGather()
	{
		OpenMarchDialog(MarchAllocDlg.MarchType.gather, SelectedTile);
	}

	/// <summary>
	/// Recalls the player's own marches that sit in the fortress.
	/// </summary>
	private void OnFortressTroopRecall()
	{
		// Nothing is recalled when the tile carries no fortress data.
		AllianceFortressData fortress = SelectedTile.FortressData;
		if (fortress == null)
		{
			return;
		}
		// The fortress id is cast to int for the lookup, and marches of other owners in the
		// returned list are left alone.
		List<MarchData> marches = AllianceBuildUtils.GetMarchsByFortressID((int)fortress.fortressId);
		for (int i = 0; i < marches.Count; i++)
		{
			if (marches[i].ownerUid == PlayerData.inst.uid)
			{
				GameEngine.Instance.marchSystem.Recall(marches[i].marchId);
			}
		}
	}

	/// <summary>
	/// The troop buttons act on the march held in the touch circle's parameters, not on the
	/// selected tile.
	/// </summary>
	private static MarchData CircleMarch
	{
		get { return KingdomTouchCircle.Instance.Para.marchData; }
	}

	private void OnTroopSpeedup()
	{
		// The popup gets the march object itself rather than its id.
		MarchSpeedUpPopup.Parameter param = new MarchSpeedUpPopup.Parameter();
		param.marchData = CircleMarch;
		UIManager.inst.OpenPopup("MarchSpeedUpPopup", param);
	}

	private void OnTroopRecall()
	{
		GameEngine.Instance.marchSystem.Recall(CircleMarch.marchId);
	}

	private void OnTroopInfo()
	{
		UIManager.inst.OpenPopup("MarchDetailPopUp", new MarchDetailPopUp.Parameter
		{
			marchId = CircleMarch.marchId
		});
	}
}
