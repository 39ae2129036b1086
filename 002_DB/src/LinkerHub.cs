/*
 * Turns a JSON link payload into in-game navigation. Distribute reads a LinkerPara whose classname
 * picks a handler and whose content is a second JSON string. Each string handler deserializes that
 * content into its typed parameter and calls the public overload, which closes the open dialog and
 * then opens a dialog, moves to the kingdom map, or starts a coroutine. The city coroutines switch
 * to city mode, poll until the mode has flipped and CitadelSystem is initialized, and wait for end
 * of frame. They then find a plot, building, block or HUD button and attach the one shared hint
 * object to it through MountHint, which pushes a camera argument that a drag later pops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Pathfinding.Serialization.JsonFx;
using UI;
using I2.Loc;

public class LinkerHub : MonoBehaviour
{
	public const string SLPDIALOG = "LPDialog";
	public const string SLPUPGRADE = "LPUpgrade";
	public const string SLPBUILD = "LPBuild";
	public const string SLPTROOP = "LPTroop";
	public const string SLPTILE = "LPTile";
	public const string SLPFOCUSPLOT = "LPFocusPlot";
	public const string SLPFOCUSBUILDING = "LPFocusBuilding";
	public const string SLPFOCUSBUTTON = "LPFocusButton";
	public const string SLPFOCUSBLOCK = "LPFocusBlock";
	public const string SLPFOCUSGENERIC = "LPFocusGeneric";

	public const string BtnQuest = "Quest";
	public const string BtnAlliance = "Alliance";
	public const string BtnKingdom = "Kingdom";
	public const string BtnHero = "hero";

	private const string hintRes = "Prefab/City/Hint";

	private static LinkerHub _instance;

	private GameObject template;
	private GameObject hint;

	private bool needGuide;
	
	/// <summary>
	/// Returns the cached instance, falling back to a scene search, and throws ArgumentException
	/// when no LinkerHub exists in the scene, so early callers get an exception rather than null.
	/// </summary>
	public static LinkerHub Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<LinkerHub>();

				if (null == _instance)
				{
					throw new System.ArgumentException("LinkerHub hasn't been created yet.");
				}
			}
			return _instance;
		}
	}

	// Use this for initialization
	void Start()
	{
		// Start sets the instance directly and subscribes to the city camera's drag event, so
		// UIManager.inst.cityCamera must already exist when this runs.
		_instance = this;
		UIManager.inst.cityCamera.onDragStart += cityCamera_onDragStart;
	}

	/// <summary>
	/// Calls PopArg on each drag start, the counterpart of the PushArg in MountHint, so a drag
	/// drops the focus argument pushed for the hint.
	/// </summary>
	void cityCamera_onDragStart()
	{
		CityCamera cc = UIManager.inst.cityCamera;
		cc.PopArg();
	}

	/// <summary>
	/// A null json, a payload that deserializes to null, or an unknown classname does nothing. The
	/// content field is itself JSON and is parsed a second time by the chosen handler; for example,
	/// classname "LPTile" sends content to LHGotoTile(string), which reads it as an LPTile.
	/// </summary>
	public void Distribute(string json)
	{
		if (null == json)
		{
			return;
		}
		LinkerPara lp = JsonReader.Deserialize<LinkerPara>(json);
		if (null == lp)
		{
			return;
		}
		switch(lp.classname)
		{
			case SLPDIALOG:
				LHGotoDialog(lp.content);
				break;
			case SLPBUILD:
				LHGotoBuild(lp.content);
				break;
			case SLPTROOP:
				LHGotoTroop(lp.content);
				break;
			case SLPTILE:
				LHGotoTile(lp.content);
				break;
			case SLPFOCUSPLOT:
				LHFocusPlot(lp.content);
				break;
			case SLPFOCUSBUILDING:
				LHFocusBuilding(lp.content);
				break;
			case SLPFOCUSBUTTON:
				LHFocusButton(lp.content);
				break;
			case SLPUPGRADE:
				LHGotoUpgrade(lp.content);
				break;
			case SLPFOCUSBLOCK:
				LHGotoBlock(lp.content);
				break;
			case SLPFOCUSGENERIC:
				LHFocusGeneric(lp.content);
				break;
			default:
				break;
		}
	}

	static Dictionary<string, int> m_dialogsforGA;

	static Dictionary<string, int> m_actionsforGA;

	static Dictionary<string, int> m_buildingsforGA;

	static Action callback;

	void LHGotoBlock(string content)
	{
		LPFocusBlock lp = JsonReader.Deserialize<LPFocusBlock>(content);
		UIManager.inst.CloseDlg();
		// The dialog is closed at once, before the coroutine starts waiting.
		StartCoroutine(LHGotoBlock(lp));
	}

	/// <summary>
	/// Waits for city mode, then for CitadelSystem initialization, then for one end of frame before
	/// looking up the rural block; if no block has that id, no hint is shown.
	/// </summary>
	public IEnumerator LHGotoBlock(LPFocusBlock lpuobj)
	{
		ChangeToCityScene();

		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}
		while(!CitadelSystem.inst.Initialized)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		int blockid = lpuobj.blockid;
		RuralBlock go = CitadelSystem.inst.CMP.GetRuralBlock(blockid);
		if(null != go)
		{
			MountHint(go.transform);
		}
	}

	/// <summary>
	/// When dParaClassName resolves to no type, the dialog opens without a parameter. Otherwise
	/// dPara is deserialized as that type, and the dialog opens only if CheckBuildingExist passes;
	/// an object that is not a Dialog.DialogParameter reaches the dialog as null through the as
	/// cast.
	/// </summary>
	public void LHGotoDialog(LPDialog lpdobj)
	{
		UIManager.inst.CloseDlg();
		Type t = Utils.GetType(lpdobj.dParaClassName);
		if(null == t)
		{
			StartCoroutine(OpenTarDialog(lpdobj.dType));
			return;
		}
		object op = JsonReader.Deserialize(lpdobj.dPara, t);
		bool buildingExsit = CheckBuildingExist(lpdobj.dType, op);
		if(buildingExsit)
		{
			StartCoroutine(OpenTarDialog(lpdobj.dType, op as Dialog.DialogParameter));
		}
	}

	/// <summary>
	/// Returns true for every dialog type except the two research dialogs and the troop training
	/// dialog. For those, when the needed building is missing, it starts the build flow in zone 2
	/// and returns false so the dialog is not opened.
	/// </summary>
	bool CheckBuildingExist(string p, object paraObj)
	{
		bool flag = true;
		BuildingController bc = null;
		switch(p)
		{
			case "Research/ResearchTreeDlg":
			case "Research/ResearchDetailDlg":
				bc = CitadelSystem.inst.GetUniversity();
				if(null != bc)
				{
					flag = true;
				}
				else
				{
					LPBuild lpb = new LPBuild();
					lpb.zone = 2;
					lpb.buildingType = "university";
					// LHGotoBuild forwards only the zone, so the "university" type set here does
					// not reach the plot search.
					LHGotoBuild(lpb);
					flag = false;
				}
				break;
			case "Barracks/TrainTroopDlg":
				TrainTroopDlg.Parameter ttdp = paraObj as TrainTroopDlg.Parameter;
				string unitid = ttdp.UnitID;
				// With no unit id, the dialog opens without any building check.
				if(null == unitid)
				{
					return true;
				}
				bc = CitadelSystem.inst.GetTrainBuildingbyUnitID(unitid);
				if(null != bc)
				{
					flag = true;
				}
				else
				{
					// The building type found for the unit is stored on lpb, but as with the
					// university only zone 2 is used by LHGotoBuild.
					string ar = CitadelSystem.inst.GetBuildingTypebyUnitID(unitid);
					LPBuild lpb = new LPBuild();
					lpb.zone = 2;
					lpb.buildingType = ar;
					LHGotoBuild(lpb);
					flag = false;
				}
				break;
		}
		return flag;
	}

	/// <summary>
	/// Converts the request into a plot focus that carries only the zone. buildingType stays null,
	/// so FocusPlot asks GetIdlePlot for any idle plot in that zone and the hint gets a null para.
	/// </summary>
	public void LHGotoBuild(LPBuild lpbobj)
	{
		UIManager.inst.CloseDlg();
		LPFocusPlot lpfp = new LPFocusPlot();
		lpfp.Zone = lpbobj.zone;
		StartCoroutine(FocusPlot(lpfp));
	}

	public void LHGotoTroop(LPTroop lptobj)
	{
		// Outside PVP mode, the kingdom map button is pressed first; the army circle for marchId
		// opens next, and the dialog is closed last.
		if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
		{
			UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
		}
		UIManager.inst.OpenKingdomArmyCircle(lptobj.marchId);
		UIManager.inst.CloseDlg();
	}

	public void LHGotoTile(LPTile lptobj)
	{
		if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
		{
			UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
		}

		// The target is stored as a pending request on PVPMap instead of moving any map here; k, x
		// and y go to Coordinate in that order.
		PVPMap.PendingGotoRequest = new Coordinate(lptobj.k, lptobj.x, lptobj.y);

		UIManager.inst.CloseDlg();
	}

	void LHGotoDialog(string lpdjson)
	{
		LPDialog lpd = JsonReader.Deserialize<LPDialog>(lpdjson);
		LHGotoDialog(lpd);
	}

	void LHGotoBuild(string lpbjson)
	{
		LPBuild lpb = JsonReader.Deserialize<LPBuild>(lpbjson);
		LHGotoBuild(lpb);
	}

	void LHGotoTroop(string lptjson)
	{
		LPTroop lpt = JsonReader.Deserialize<LPTroop>(lptjson);
		LHGotoTroop(lpt);
	}

	void LHGotoTile(string lptjson)
	{
		LPTile lpt = JsonReader.Deserialize<LPTile>(lptjson);
		LHGotoTile(lpt);
	}

	void LHFocusBuilding(string p)
	{
		LPFocusBuilding lpfb = JsonReader.Deserialize<LPFocusBuilding>(p);
		LHFocusBuilding(lpfb);
	}

	public void LHFocusBuilding(LPFocusBuilding lpfbobj)
	{
		UIManager.inst.CloseDlg();
		StartCoroutine(FocusBuilding(lpfbobj));
	}

	void LHFocusPlot(string p)
	{
		LPFocusPlot lpfp = JsonReader.Deserialize<LPFocusPlot>(p);
		LHFocusPlot(lpfp);
	}

	public void LHFocusPlot(LPFocusPlot lpfpobj)
	{
		UIManager.inst.CloseDlg();
		StartCoroutine(FocusPlot(lpfpobj));
	}

	void LHFocusButton(string p)
	{
		LPFocusButton lpfb = JsonReader.Deserialize<LPFocusButton>(p);
		LHFocusButton(lpfb);
	}

	public void LHFocusButton(LPFocusButton lpfbobj)
	{
		UIManager.inst.CloseDlg();
		// Each known button gets the hint in mode 0, except the hero mini dialog, which uses mode
		// 2; an unknown name only closes the dialog.
		switch(lpfbobj.buttonName)
		{
			case BtnQuest:
			{
				GameObject go = UIManager.inst.publicHUD.mQuestBtn;
				MountHint(go.transform);
				break;
			}
			case BtnAlliance:
			{
				GameObject go = UIManager.inst.publicHUD.mAllianceBtn;
				MountHint(go.transform);
				break;
			}
			case BtnKingdom:
			{
				GameObject go = UIManager.inst.publicHUD.mKingdomBtn;
				MountHint(go.transform);
				break;
			}
			case BtnHero:
			{
				GameObject go = UIManager.inst.publicHUD.heroMiniDlg.gameObject;
				MountHint(go.transform, 2);
				break;
			}
			default:
				break;
		}
	}

	void LHGotoUpgrade(string lpujson)
	{
		LPUpgrade lpu = JsonReader.Deserialize<LPUpgrade>(lpujson);
		LHGotoUpgrade(lpu);
	}

	public void LHGotoUpgrade(LPUpgrade lpuobj)
	{
		UIManager.inst.CloseDlg();
		StartCoroutine(FocusTarLvlBuilding(lpuobj));
	}

	private void LHFocusGeneric(string p)
	{
		LPFocusGeneric lpfb = JsonReader.Deserialize<LPFocusGeneric>(p);
		LHFocusGeneric(lpfb);
	}

	public void LHFocusGeneric(LPFocusGeneric lpfbobj)
	{
		UIManager.inst.CloseDlg();
		// GameObject.Find matches by name and finds only active objects; nothing happens when none
		// matches.
		GameObject go = GameObject.Find(lpfbobj.targetName);
		if(null != go)
		{
			MountHint(go.transform);
		}
	}

	IEnumerator OpenUpgradeDialog(LPUpgrade lpuobj)
	{
		ChangeToCityScene();

		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}


		int highestlvl = CityManager.inst.GetHighestBuildingLevelFor(lpuobj.buildingType);
		if(-1 == highestlvl)
		{
			BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, 1);
			LPBuild lpbobj = new LPBuild();
			lpbobj.zone = "rural" == bi1.City_Zone ? 1 : 2;
			LHGotoBuild(lpbobj);
			yield break;
		}
		BuildingInfo bi2 = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, highestlvl);
		BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingInfo(bi2);
		if (null != bc) {
			BuildingController.UnselectBuilding();
			BuildingController.mSelectedBuilding = bc.gameObject;
			BuildingController.mSelectedBuildingItem = bc.mBuildingItem;
			BuildingController.mSelectedBuildingController = bc;
			StartCoroutine(OpenTarDialog("BuildingConstruction", new BuildingConstruction.Parameter() {buildingid = lpuobj.buildingType, tarLevel = lpuobj.TarLvl}));
		}
	}

	IEnumerator OpenBuildDialog(LPBuild lpbobj)
	{
		ChangeToCityScene();
		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}
		while(!CitadelSystem.inst.Initialized)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		int tarZone = lpbobj.zone;
		CityPlotController cpc = CityPlotController.GetIdlePlot(tarZone, null);
		if(null != cpc)
		{
			string bt = lpbobj.buildingType;
			MountHint(cpc.transform, 0, bt);
		}
	}

	/// <summary>
	/// Shared end point of the build, building and upgrade flows. Zone is 1 for rural and 2
	/// otherwise, as mapped from City_Zone in FocusBuilding and FocusTarLvlBuilding. When no idle
	/// plot is found, a single-button popup with localized texts is shown instead of a hint.
	/// </summary>
	IEnumerator FocusPlot(LPFocusPlot lpfpobj)
	{
		ChangeToCityScene();
		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}
		while(!CitadelSystem.inst.Initialized)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		int tarZone = lpfpobj.Zone;
		CityPlotController cpc = CityPlotController.GetIdlePlot(tarZone, lpfpobj.buildingType);
		if(null != cpc)
		{
			string bt = lpfpobj.buildingType;
			
			// The building type travels to the hint as its para, in mode 0.
			MountHint(cpc.transform, 0, bt);
		}
		else
		{
			UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
			{ 
				description = ScriptLocalization.Get("rural_area_full_description", false),
				title = ScriptLocalization.Get("alliance_uppercase_warning", false)
			});
		}
	}

	/// <summary>
	/// Only starts the switch: the mode changes later, inside the CoverCloud callback, which is why
	/// every caller polls CurrentGameMode afterwards. In city mode the call does nothing.
	/// </summary>
	void ChangeToCityScene()
	{
		if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			UIManager.inst.cloud.CoverCloud(() =>
				{
					UIManager.inst.tileCamera.gameObject.SetActive(false);
					GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
				}
			);
		}
	}

	IEnumerator FocusBuilding(LPFocusBuilding lpfbobj)
	{
		ChangeToCityScene();
		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}
		while(!CitadelSystem.inst.Initialized)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		
		// A value of -1 means no building of that type exists. In that case the level-1 config
		// gives the building's zone and the request becomes a plot focus for building it, or the
		// coroutine stops if the type has no config.
		int highestlvl = CityManager.inst.GetHighestBuildingLevelFor(lpfbobj.buildingType);
		if(-1 == highestlvl)
		{
			BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpfbobj.buildingType, 1);
			if(null == bi1)
			{
				yield break;
			}
			LPFocusPlot lpfpobj = new LPFocusPlot();
			lpfpobj.Zone = "rural" == bi1.City_Zone ? 1 : 2;
			lpfpobj.buildingType = lpfbobj.buildingType;
			StartCoroutine(FocusPlot(lpfpobj));
			yield break;
		}

		BuildingInfo bi = ConfigManager.inst.DB_Building.GetData(lpfbobj.buildingType, highestlvl);
		BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingInfo(bi);
		if(null != bc)
		{
			// The stronghold is hinted in mode 1 and every other building in mode 0; the request
			// index is passed as the hint para.
			if("stronghold" == bc.mBuildingItem.mType)
			{
				MountHint(bc.transform, 1, lpfbobj.index);
			}
			else
			{
				MountHint(bc.transform, 0, lpfbobj.index);
			}
		}
	}

	IEnumerator FocusTarLvlBuilding(LPUpgrade lpuobj)
	{
		ChangeToCityScene();
		while(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
		{
			yield return null;
		}
		while(!CitadelSystem.inst.Initialized)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();

		// Collects the buildings of this type that are still below the target level. Sorting by
		// descending level puts the one nearest the target first: levels 3, 5 and 7 with TarLvl 6
		// keep 3 and 5, sorted to 5 and 3, so the level-5 building gets the hint.
		bool findtarget = false;
		List<BuildingController> tarBC = new List<BuildingController>();
		List<BuildingController> bcs = CitadelSystem.inst.GetBuildingsByType(lpuobj.buildingType);
		foreach(BuildingController bc in bcs)
		{
			if(bc.mBuildingItem.mLevel < lpuobj.TarLvl)
			{
				tarBC.Add(bc);
				findtarget = true;
			}
		}

		if(tarBC.Count > 1)
		{
			tarBC.Sort((BuildingController b1, BuildingController b2) => {
				return b2.mBuildingItem.mLevel - b1.mBuildingItem.mLevel;
				});
		}
		if(findtarget)
		{
			if ("stronghold" == tarBC[0].mBuildingItem.mType)
			{
				MountHint(tarBC[0].transform, 1);
			}
			else
			{
				MountHint(tarBC[0].transform);
			}
		}
		else
		{
			// Reached when no building is below TarLvl, either because none exist or because all
			// are at or above it; the flow then points at a plot for a new one.
			BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, 1);
			if(null == bi1)
			{
				yield break;
			}
			LPFocusPlot lpfpobj = new LPFocusPlot();
			lpfpobj.Zone = "rural" == bi1.City_Zone ? 1 : 2;
			lpfpobj.buildingType = lpuobj.buildingType;
			StartCoroutine(FocusPlot(lpfpobj));
			yield break;
		}
	}

	/// <summary>
	/// Only one hint object is ever created and then reused, so each call moves it off its previous
	/// parent. Clearing the parent before setting the scale gives a world scale of one, which the
	/// parent assignment then keeps. Para is set after Init(mode). Each call pushes a camera
	/// argument holding the camera's zoomSmoothFactor and the hint's focusTime as drag factor.
	/// </summary>
	public void MountHint(Transform parent, int mode = 0, object para = null)
	{
		if (null == hint)
		{
			hint = Instantiate(AssetManager.Instance.HandyLoad(hintRes, null)) as GameObject;
		}
		hint.transform.parent = null;
		hint.transform.localScale = Vector3.one;
		hint.transform.parent = parent;
		HintPrefab hp = hint.GetComponent<HintPrefab>();
		hp.Init(mode);
		hp.Para = para;
		CityCamera cc = UIManager.inst.cityCamera;
		CityCamera.CameraArgs cca = new CityCamera.CameraArgs();
		cca.zoomFactor = cc.zoomSmoothFactor;
		cca.dragFactor = hp.focusTime;
		cc.PushArg(cca);
	}

	/// <summary>
	/// A null parent does nothing; otherwise Dispose is called on the first HintPrefab found on the
	/// parent or its children.
	/// </summary>
	public void DisposeHint(Transform parent)
	{
		if(null == parent)
		{
			return;
		}
		HintPrefab hp = parent.GetComponentInChildren<HintPrefab>();
		if(null != hp)
		{
			hp.Dispose();
		}
	}

	/// <summary>
	/// Polls each frame while the citadel is in zoom state, so the dialog opens only after the zoom
	/// ends.
	/// </summary>
	IEnumerator OpenTarDialog(string dialogType, Dialog.DialogParameter dp = null)
	{
		while(CitadelSystem.inst.IsInZoomState)
		{
			yield return null;
		}

		UIManager.inst.OpenDlg(dialogType, dp, true, true, true);
	}

	/// <summary>
	/// A plain flag for other code; this class never reads it.
	/// </summary>
	public bool NeedGuide
	{
		get
		{
			return needGuide;
		}
		set
		{
			needGuide = value;
		}
	}
}
