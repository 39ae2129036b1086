using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using UI;
using DB;

public class CitadelSystem : MonoBehaviour
{
	//Effect setting
	public const string EffectPath = "Prefab/VFX/";
	public const string idleEffect = "fx_jianzhukongxian";
	public const string clickEffect = "fx_shubiaodianji";
	public const string foodCollectionAnim = "fx_foodcollection";
	public const string woodCollectionAnim = "fx_woodcollection";
	public const string oreCollectionAnim = "fx_orecollection";
	public const string silverCollectionAnim = "fx_coincollection_02";
	public const string animPath = "Prefab/City/CityAnimation";
	public const string effectPath = "Prefab/City/CityEffect";
	public const string citymapPath = "Prefab/City/CityMap";
	public const string bgPath = "Prefab/City/CityBG";
	public const string dragoneggpath = "Prefab/City/dragonegg";
	public float mFocusTime = 0.1f;
	public PublicHUD mPublicHUD;
	private bool _inFocusState = false;
	private float _dragFactorCache = 0f;
	private float _zoomFactorCache = 0f;
	private Vector2 _targetMapRoot = new Vector2(0f, 0f);
	//building offset
	public float buildingOffset = 2000f;
	public float SceneUIZOffset = -2000f;


	private GameObject m_MapRoot;
	public GameObject MapRoot
	{
		get {
			return m_MapRoot;
		}
	}
	private CityMapPrefabs mCMP;
	public CityMapPrefabs CMP
	{
		get {
			return mCMP;
		}
	}
	private Transform buildingRoot;
	public Transform BuildingRoot
	{
		get {
			return buildingRoot;
		}
		set {
			buildingRoot = value;
		}
	}
	public CityTroopsAnimManager cityTroopAnimManager;
	public ParadeGroundManager paradeGroundManager;
	GameObject m3DPeopleRoot;
	
	List<GameObject> gobBuildings = new List<GameObject> ();

	private BuildingController mStronghold;
	public BuildingController MStronghold {
		get {
			return mStronghold;
		}
	}

	private BuildingController mWalls;
	private BuildingController mParadeGround;
	private BuildingController mWatchTower;
	public BuildingController WatchTower {
		get {
			return mWatchTower;
		}
	}
	
	private bool isInZoomState = false;
	public bool IsInZoomState {
		get {
			return isInZoomState;
		}
		set {
			isInZoomState = value;
		}
	}
	
	//static instance
	private static CitadelSystem _singleton = null;
	private bool allBuildingCreated = false;

	private BuildingController bp = null;

	private GameObject clickEffectMountPoint;
	public GameObject idleEffectGOB;
	public GameObject foodCollectionGOB;
	public GameObject woodCollectionGOB;
	public GameObject oreCollectionGOB;
	public GameObject silverCollectionGOB;
	private HubPort mPortCollectionObject;
	private GameObject citybggo;
	private GameObject cityanimgo;
	private GameObject cityeffectgo;

	
	public static CitadelSystem inst {
		get {
			// If no instance is assigned, a new GameObject carrying this component is created on
			// first access.
			if (_singleton == null) { // if instance was not assigned in inspector
				GameObject obj = new GameObject ();
				_singleton = obj.AddComponent<CitadelSystem> ();
				obj.name = "CitadelSystem";
			}
			return _singleton;
		}
	}

	internal bool CheckSlotHasBuilding (int s)
	{
		foreach (var gobBuilding in gobBuildings) {
			var buildingController = gobBuilding.GetComponent<BuildingController> ();
			// Entries without a building item, such as the parade ground, never claim a slot.
			if (buildingController.mBuildingItem != null && s == buildingController.mBuildingItem.mSlotid) {
				return true;
			}
		}
		return false;
	}

	public void FocusUIPoint (GameObject obj, Vector3 offset)
	{
		Vector3 pos = UIManager.inst.ui2DCamera.GetComponent<Camera>().ScreenToWorldPoint(offset);
		Goto(obj, pos);
	}
	
	public void FocusCityMapPoint (GameObject obj, Vector3 offset)
	{
		Vector3 pos = UIManager.inst.cityCamera.GetComponent<Camera>().ScreenToWorldPoint(offset);
		Goto(obj, pos);
	}
	
	public void Goto (GameObject obj, Vector3 offset)
	{
		// The camera moves by the gap between the object and the chosen world point, so the object
		// ends up where that point was on screen.
		Vector3 targetPosition = UIManager.inst.cityCamera.transform.position + obj.transform.position - offset;
		CityCamera cc = UIManager.inst.cityCamera;
		cc.SetTargetPosition (targetPosition);
		// Only the first focus in a sequence caches the camera's smoothing factors. Repeated Goto
		// calls must not overwrite the cache with the faster mFocusTime values, or BackToOriStats
		// would restore those instead of the user's settings.
		if (!_inFocusState) {
			_zoomFactorCache = cc.zoomSmoothFactor;
			_dragFactorCache = cc.dragSmoothEaseFactor;
			_inFocusState = true;
			cc.dragSmoothEaseFactor = mFocusTime;
			cc.zoomSmoothFactor = mFocusTime;
		}
	}

	private class CameraPara
	{
		public Vector3 cwpos;
		public float zoom;
		public bool isreord;
	}
	private CameraPara cp = new CameraPara ();
	
	void OnPlotClicked (int zoneType, GameObject targetPlot, string buildingType)
	{
		BuildingController.UnselectBuilding ();
		OnBuildBuilding (zoneType, targetPlot, buildingType);
		
		AudioManager.Instance.PlaySound ("sfx_city_click_space");
	}

	void OnBuildBuilding (int zoneType, GameObject targetPlot, string buildingType)
	{
		BuildingController.UnselectBuilding ();
		UIManager.inst.OpenDlg ("Construction/ConstructionSelectDlg", 
		                        new ConstructionSelectDlg.Parameter () { zone = zoneType, targetPlot = targetPlot, buildingType = buildingType },
		                        true, true, true);
	}
	void OnBlacksmithPressed ()
	{
		UIManager.inst.OpenDlg ("Equipment/EquipmentForgeDlg", null, true, true, true);
	}

	void OnGamblingPressed ()
	{
		UIManager.inst.OpenDlg ("Equipment/EquipmentTreasuryDlg", null, true, true, true);
	}

	public void OnBuildingInfoPressed ()
	{
		
		switch (BuildingController.mSelectedBuildingItem.mType) {
		case "stronghold":
			UIManager.inst.OpenDlg (BuildingInfoUtils.GetAssetName (BuildingController.mSelectedBuildingItem.mType), new BuildingInfoStronghold.Parameter () { buildingItem = BuildingController.mSelectedBuildingItem }, true, true, true);
			break;
		default:
			UIManager.inst.OpenDlg (BuildingInfoUtils.GetAssetName (BuildingController.mSelectedBuildingItem.mType), new BuildingInfoBaseDlg.Parameter () { buildingItem = BuildingController.mSelectedBuildingItem }, true, true, true);
			break;
		}
	}


	//Public HUD Buttons Function
	public void OnCityInfoBtnPressed ()
	{
		UIManager.inst.OpenPopup ("CityStatsPopup", null);
	}
	
	private void LockHUD ()
	{
		mPublicHUD.LockButtons ();	
	}
	
	private void UnlockHUD ()
	{
		mPublicHUD.UnlockButtons ();
	}
	
	private void OnMessagesBtn ()
	{
		UIManager.inst.OpenDlg ("Mail/MailMainDlg", null, true, true, true);
	}
	
	private void OnItemsBtn ()
	{	
		UIManager.inst.OpenDlg ("ItemStore/ItemStoreDlg", null, true, true, true);
	}
	
	private void OnUpgradeBuildingPressed ()
	{
		int buildingLevel = BuildingController.mSelectedBuildingItem.mLevel;
		BuildingInfo info = GetCurSelectedBuildingInfo ();
		string imgPath = info.Building_ImagePath;
		string imgConnect = "_l";
		string imgName;
		// The icon name is built for the next level, for example image path + "_l" + the icon
		// level for level + 1.
		int level = CityManager.inst.GetIconLevelFromBuildingLevel (buildingLevel + 1);
		imgName = imgPath + imgConnect + level;

		// Going from stronghold level 5 to 6 first shows the peace-shield check. Every other
		// upgrade opens the construction dialog directly.
		if ("stronghold" == BuildingController.mSelectedBuildingItem.mType && 5 == buildingLevel) {
			ShowPeaceShieldWarning ((System.Action)(() => {
				UIManager.inst.OpenDlg ("BuildingConstruction", new BuildingConstruction.Parameter () { buildingid = info.Building_Type, tarLevel = BuildingController.mSelectedBuildingItem.mLevel + 1 }, true, true, true);
			}));
		} else {
			UIManager.inst.OpenDlg ("BuildingConstruction", new BuildingConstruction.Parameter () { buildingid = info.Building_Type, tarLevel = BuildingController.mSelectedBuildingItem.mLevel + 1 }, true, true, true);
		}
	}

	/// <summary>
	/// The callback runs right away when there is no shield job or the job is not marked "fresher".
	/// Otherwise it runs only if the user confirms. Choosing "no" drops it.
	/// </summary>
	public void ShowPeaceShieldWarning (System.Action callBack)
	{
		long jobId = PlayerData.inst.playerCityData.peaceShieldJobId;
		if (0 == jobId) {
			if (null != callBack) {
				callBack.Invoke ();
			}
			return;
		}
		JobHandle job = JobManager.Instance.GetJob (jobId);
		bool freshUser = false;
		if (null != job && null != job.Data) {
			Hashtable pms = job.Data as Hashtable;
			if (null != pms && pms.ContainsKey ("fresher")) {
				// bool.Parse throws if the stored value is not "True" or "False" in some letter
				// case.
				freshUser = bool.Parse (pms ["fresher"].ToString ());
			}
		}

		if (freshUser) {
			UIManager.inst.OpenPopup ("ConfirmWithPeaceShield", new DoubleButtonPopup.Parameter () {
				setType = DoubleButtonPopup.SetType.Title | DoubleButtonPopup.SetType.DescText | DoubleButtonPopup.SetType.LeftBtn | DoubleButtonPopup.SetType.RightBtn | DoubleButtonPopup.SetType.LeftAction | DoubleButtonPopup.SetType.RightAction,
				title = ScriptLocalization.Get ("upgrade_stronghold_lv6_ warning_title", false),
				description = ScriptLocalization.Get ("upgrade_stronghold_lv6_ warning_description", false),
				leftButtonText = ScriptLocalization.Get ("id_uppercase_no", false),
				rightButtonText = ScriptLocalization.Get ("id_uppercase_yes", false),
				leftButtonClickEvent = null,
				rightButtonClickEvent = () => {
					if (null != callBack) {
						callBack.Invoke ();
					}
				}
			});
		} else {
			if (null != callBack) {
				callBack.Invoke ();
			}
		}
	}

	public void FocusConstructionBuilding (GameObject obj, UIWidget tar, float zoom = 0)
	{
		// A focus is already recorded. Taking a second snapshot would overwrite the saved position
		// and zoom that BackToOriStats returns to.
		if (cp.isreord)
			return;
		IsInZoomState = true;

		CityCamera cc = UIManager.inst.cityCamera;
		Camera cam = cc.GetComponent<Camera> ();
		// The orthographic size is briefly set to the target zoom so that the viewport point maps
		// to a world point at the zoom the camera will reach. It is restored right after, so
		// nothing is drawn at the temporary size.
		float tempzoom = cam.orthographicSize;
		// The requested zoom is clamped to the camera's range. The default of 0 therefore becomes
		// zoomMinDis.
		float z = Mathf.Clamp (zoom, cc.zoomMinDis, cc.zoomMaxDis);
		cam.orthographicSize = z;
		Vector3 pos = UIManager.inst.ui2DCamera.WorldToViewportPoint (tar.transform.position);
		Vector3 v4 = cam.ViewportToWorldPoint (pos);
		cam.orthographicSize = tempzoom;
		cp.cwpos = cc.transform.position;
		cp.zoom = tempzoom;
		cp.isreord = true;
		// Boundary clamping is turned off so the camera can center on buildings near the map edge.
		// BackToOriStats turns it back on.
		cc.UseBoundary = false;
		cc.TargetZoom = z;
		Goto (obj, v4);
	}
	
	/// <summary>
	/// There are two restore paths. If the boundary is on, only the cached factors and zoom are
	/// restored, and each cache is reset to 0 so a later call skips it. Otherwise the full snapshot
	/// is restored, but only once every dialog is closed.
	/// </summary>
	public System.Collections.IEnumerator BackToOriStats ()
	{
		CityCamera cc = UIManager.inst.cityCamera;
		if (cc.UseBoundary) {
			if (0f != _zoomFactorCache) {
				cc.zoomSmoothFactor = _zoomFactorCache;
				_zoomFactorCache = 0f;
			}
			if (0f != _dragFactorCache) {
				cc.dragSmoothEaseFactor = _dragFactorCache;
				_dragFactorCache = 0f;
			}
			if (cp.isreord) {
				cp.isreord = false;
				cc.TargetZoom = cp.zoom;
				_inFocusState = false;
				IsInZoomState = false;
			}
			yield break;
		}
		if (UIManager.inst.dialogStackCount == 0 && cp.isreord) {
			cp.isreord = false;
			cc.TargetZoom = cp.zoom;
			cc.SetTargetPosition (cp.cwpos);
			// Boundary and smoothing stay off until the camera stops locking input, meaning the
			// move back has settled. This keeps clamping from cutting the glide short.
			while (cc.IsInputLocked()) {
				yield return null;
			}
			cc.UseBoundary = true;
			cc.zoomSmoothFactor = _zoomFactorCache;
			cc.dragSmoothEaseFactor = _dragFactorCache;
			_inFocusState = false;
			IsInZoomState = false;
		}
		yield break;
	}
	
	public void MoveCameraBackToNormal ()
	{
		// StopCoroutine gets a new enumerator here, so it does not stop a BackToOriStats that is
		// already running.
		CitadelSystem.inst.StopCoroutine (CitadelSystem.inst.BackToOriStats ());
		CitadelSystem.inst.StartCoroutine (CitadelSystem.inst.BackToOriStats ());
	}
	
	public BuildingInfo GetCurSelectedBuildingInfo ()
	{
		int buildingLevel = BuildingController.mSelectedBuildingItem.mLevel;
		string beginKey = BuildingController.mSelectedBuildingItem.mType + "_" + buildingLevel;
		BuildingInfo info = ConfigManager.inst.DB_Building.GetData (beginKey);
		return info;
	}

	void OnTrainTroopsPressed ()
	{
		TrainTroopDlg.Parameter parameter = new TrainTroopDlg.Parameter ();
		parameter.BuildingID = BuildingController.mSelectedBuildingItem.mID;
		parameter.BuildingType = BuildingController.mSelectedBuildingItem.mType;
		UIManager.inst.OpenDlg ("Barracks/TrainTroopDlg", parameter, true, true, true);
	}

	void OnHospitalBtnPressed ()
	{
		UIManager.inst.OpenDlg ("HospitalHealDlg", null, true, true, true);
	}
	
	void OnRallyBtnPressed ()
	{
		BuildingController.UnselectBuilding ();
		
		UIManager.inst.OpenDlg ("Alliance/AllianceWarMainDlg", null, true, true, true);
	}
	
	void OnReinforceBtnPressed ()
	{
		BuildingController.UnselectBuilding ();
		
		UIManager.inst.OpenDlg ("EmbassyDlg", null, true, true, true);
	}
	
	void OnTradeBtnPressed ()
	{
		BuildingController.UnselectBuilding ();
		
		if (CityManager.inst.GetHighestBuildingLevelFor ("marketplace") > 0) {
			UIManager.inst.OpenDlg ("Alliance/AllianceTradeDlg", null, true, true, true);
		} else {
			UIManager.inst.OpenDlg ("NoMarketplaceDlg", null, true, true, true);
		}		
	}
	
	void OnResearchBtnPressed ()
	{
		UIManager.inst.OpenDlg ("Research/ResearchBaseDlg", null, true, true, true);
	}

	public void OnLegendStationPressed ()
	{
		UIManager.inst.OpenDlg ("Legend/LegendTowerDlg", null, true, true, true);
	}

	public void OnrecruitLegendPressed ()
	{
		UIManager.inst.OpenDlg ("Legend/LegendRecruitmentDlg", null, true, true, true);
	}

	public void OnownedLegendPressed ()
	{
		UIManager.inst.OpenDlg ("Legend/LegendListDlg", null, true, true, true);
	}

	public void OnDragonAttributePressed(){
		UIManager.inst.OpenDlg ("Dragon/DragonPropertyDlg", null, true, true, true);
	}

	public void OnDragonSkillPressed(){
		UIManager.inst.OpenDlg ("Dragon/DragonSkillDlg", null, true, true, true);
	}

	public void OnboostLegendPressed ()
	{
		UIManager.inst.OpenDlg ("Legend/LegendExpMenuDialog", null, true, true, true);
	}

	public void OnBoostBtPressed()
	{
		UIManager.inst.OpenDlg("Boost/BoostMenu",null,true,true,true);
	}

	GameObject GetFAB (CityMapPrefabs CMP, GameObject buildingType, int level)
	{
		GameObject buildingObject = Utils.DuplicateGOB (buildingType);
		buildingObject.transform.parent = this.buildingRoot;
		BuildingController bc = buildingObject.GetComponent<BuildingController> ();
		bc.SetLevel (level);	
		// The duplicate is for display only: its collider and controller are disabled so it takes
		// no taps.
		buildingObject.GetComponent<Collider>().enabled = false;
		bc.enabled = false;
		return buildingObject;
	}

	public GameObject GetRawBuilding (string buildingType, int level = 1)
	{
		switch (buildingType) {
		case "farm":
			return GetFAB (CMP, CMP.mFarmBuilding, level);
			
		case "lumber_mill":
			return GetFAB (CMP, CMP.mLumberMillBuilding, level);
			
		case "mine":
			return GetFAB (CMP, CMP.mMineBuilding, level);

		case "house":
			return GetFAB (CMP, CMP.mHouseBuilding, level);
			
		case "barracks":
			return GetFAB (CMP, CMP.mBarracksBuilding, level);
			
		case "stables":
			return GetFAB (CMP, CMP.mStablesBuilding, level);

		case "range":
			return GetFAB (CMP, CMP.mRangeBuilding, level);
			
		case "sanctum":
			return GetFAB (CMP, CMP.mSanctumBuilding, level);

		case "workshop":
			return GetFAB (CMP, CMP.mWorkshopBuilding, level);
			
		case "forge":
			return GetFAB (CMP, CMP.mForgeBuilding, level);
			
		case "marketplace":
			return GetFAB (CMP, CMP.mMarketplaceBuilding, level);
			
		case "storehouse":
			return GetFAB (CMP, CMP.mStorehouseBuilding, level);
			
		case "hospital":
			return GetFAB (CMP, CMP.mHospitalBuilding, level);
			
		case "university":
			return GetFAB (CMP, CMP.mUniversityBuilding, level);
			
		case "watchtower":
			return GetFAB (CMP, CMP.mWatchTowerBuilding, level);
			
		case "embassy":
			return GetFAB (CMP, CMP.mEmbassyBuilding, level);
			
		case "war_rally":
			return GetFAB (CMP, CMP.mWarRallyBuilding, level);
			
		case "dragon_lair":
			return GetFAB (CMP, CMP.mDragonLairBuilding, level);
			
		case "fortress":
			return GetFAB (CMP, CMP.mFortressBuilding, level);
			
		case "military_tent":
			return GetFAB (CMP, CMP.mMilitaryTentBuildng, level);
			
		case "wish_well":
			return GetFAB (CMP, CMP.mWishWellBuilding, level);
			
		default:
			D.warn ("Building type {0} not found!!", buildingType);
			break;
		}
		return null;
	}

	private void UpdateGoBuildings (BuildingController bc)
	{
		// Fixed map buildings can be created more than once, so adding only when missing keeps the
		// count from growing twice.
		if (!gobBuildings.Contains (bc.gameObject)) {
			gobBuildings.Add (bc.gameObject);
		}
		// allBuildingCreated becomes true once every CityManager building has an object. Fixed
		// buildings added by InitCity count toward the total too.
		if (CityManager.inst.buildings.Count == gobBuildings.Count) {
			allBuildingCreated = true;
		}
	}

	/// <summary>
	/// Walls, stronghold, watchtower and dragon lair already exist in the map prefab and are only
	/// configured in place. Every other type spawns asynchronously and finishes in
	/// SpawnBuildingCallback. Unknown types are ignored.
	/// </summary>
	public void OnCreateBuilding (CityManager.BuildingItem buildingItem, long jobID)
	{
		string buildingType = buildingItem.mType;
		int slotId = buildingItem.mSlotid;
		int level = buildingItem.mLevel;
		
		BuildingController bc = null;
		GameObject obj;
		switch (buildingType) {
		case "walls":
			bc = CMP.mWallBuilding.GetComponent<BuildingController> ();
			bc.mBuildingItem = buildingItem;
			bc.mBuildingID = buildingItem.mID;
			bc.SetLevel (level);
			bc.SetMapLocation (5);
			mWalls = bc;
			CheckUpgrading (jobID, bc);
			UpdateGoBuildings (bc);
			break;
			
		case "stronghold":
			bc = CMP.mStrongholdBuilding.GetComponent<BuildingController> ();
			bc.mBuildingItem = buildingItem;
			bc.mBuildingID = buildingItem.mID;
			bc.SetLevel (level);
			bc.SetMapLocation (4);
			mStronghold = bc;
			CheckUpgrading (jobID, bc);
			UpdateGoBuildings (bc);
			break;
			
		// The parade ground receives no building item, so lookups by item skip it.
		case "PARADEGROUND":
			bc = CMP.mParadeGround.GetComponent<BuildingController> ();
			bc.SetMapLocation (6);
			mParadeGround = bc;
			UpdateGoBuildings (bc);
			break;
			
		case "watchtower":
			bc = CMP.mWatchTowerBuilding.GetComponent<BuildingController> ();
			bc.mBuildingItem = buildingItem;
			bc.mBuildingID = buildingItem.mID;
			bc.SetLevel (level);
			bc.SetMapLocation (10);
			mWatchTower = bc;
			CheckUpgrading (jobID, bc);
			UpdateGoBuildings (bc);
			break;
			
		case "dragon_lair":
			bc = CMP.mDragonLairBuilding.GetComponent<BuildingController> ();
			bc.mBuildingItem = buildingItem;
			bc.mBuildingID = buildingItem.mID;
			bc.SetLevel (level);
			bc.SetMapLocation (12);
			CheckUpgrading (jobID, bc);
			UpdateGoBuildings (bc);
			break;
			
		default:
			obj = null;
			switch (buildingType) {
			case "farm":
				PrefabManager.Instance.SpawnAsync (CMP.mFarmBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "lumber_mill":
				PrefabManager.Instance.SpawnAsync (CMP.mLumberMillBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "mine":
				PrefabManager.Instance.SpawnAsync (CMP.mMineBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
			case "house":
				PrefabManager.Instance.SpawnAsync (CMP.mHouseBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "barracks":
				PrefabManager.Instance.SpawnAsync (CMP.mBarracksBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "stables":
				PrefabManager.Instance.SpawnAsync (CMP.mStablesBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;

			case "range":
				PrefabManager.Instance.SpawnAsync (CMP.mRangeBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "sanctum":
				PrefabManager.Instance.SpawnAsync (CMP.mSanctumBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "workshop":
				PrefabManager.Instance.SpawnAsync (CMP.mWorkshopBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "forge":
				PrefabManager.Instance.SpawnAsync (CMP.mForgeBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "marketplace":
				PrefabManager.Instance.SpawnAsync (CMP.mMarketplaceBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "storehouse":
				PrefabManager.Instance.SpawnAsync (CMP.mStorehouseBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "hospital":
				PrefabManager.Instance.SpawnAsync (CMP.mHospitalBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "university":
				PrefabManager.Instance.SpawnAsync (CMP.mUniversityBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "embassy":
				PrefabManager.Instance.SpawnAsync (CMP.mEmbassyBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "war_rally":
				PrefabManager.Instance.SpawnAsync (CMP.mWarRallyBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "fortress":
				PrefabManager.Instance.SpawnAsync (CMP.mFortressBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "military_tent":
				PrefabManager.Instance.SpawnAsync (CMP.mMilitaryTentBuildng, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			case "wish_well":
				PrefabManager.Instance.SpawnAsync (CMP.mWishWellBuilding, buildingRoot, SpawnBuildingCallback, buildingItem);
				break;
				
			default:
				break;
				
			}
			break;
		}
	}
	
	public bool AllBuildingCreated {
		get {
			return allBuildingCreated;
		}
	}

	/// <summary>
	/// A null spawn is ignored, and the building then never counts toward allBuildingCreated.
	/// userData must be the BuildingItem passed to SpawnAsync.
	/// </summary>
	public void SpawnBuildingCallback(GameObject go, object userData)
	{	
		if (null == go)
			return;
		
		CityManager.BuildingItem item = userData as CityManager.BuildingItem;
		go.SetActive(true);
		go.transform.position = CityPlotController.GetPlotPos(item.mSlotid);
		
		float urbanScale = MapRoot.transform.parent.GetComponent<CityMapPrefabs>().urbanScale;
		BuildingController bc = null;
		bc = go.GetComponent<BuildingController>();
		
		bc.onBuildingSelected += OnBuildingSelected;
		bc.onReSortBuildings += ReSortBuildings;
		bc.SetMapLocation(item.mSlotid);
		bc.mBuildingItem = item;
		bc.mBuildingID = item.mID;
		bc.SetLevel(item.mLevel);
		// Unlike UpdateGoBuildings, this adds without checking for duplicates. Spawning the same
		// item twice would list it twice.
		gobBuildings.Add(go);
		if (CityManager.inst.buildings.Count == gobBuildings.Count) {
			allBuildingCreated = true;
		}
		// The empty plot marker is hidden under the building. OnDestroyBuilding shows it again.
		CityPlotController.SetVisible(item.mSlotid, false);
		CheckUpgrading(item.mBuildingJobID, bc);

		string type = item.mType;
		if ("barracks" == type ||
		    "stables" == type ||
		    "range" == type ||
		    "sanctum" == type ||
		    "workshop" == type ||
		    "fortress" == type) {
			CheckCollection (bc);
		}
		if ("forge" == type) {
			CheckForgeCollection (bc);
		}
		NewTutorial.Instance.CheckTrigger (bc);

        // A new building changes the y order, so depth is sorted again.
        ReSortBuildings();
	}

	private void CheckUpgrading (long jobID, BuildingController BC)
	{
		if (null != BC) {
			BC.RefreshStats ();
		}
	}
	
	private void CheckWarning (BuildingController BC)
	{
		if (WatchtowerUtilities.Entities.Count > 0) {
			BC.ShowWatchTowerWarningAnim ();
		}
	}

	private void CheckCollection (BuildingController BC)
	{
		// A collect button appears only while the building is busy and has no collection UI yet,
		// so it is never added twice.
		if (null != BC && BC.mBuildingItem.mInBuilding && null == BC.GetComponentInChildren<CollectionUI> ()) {
			string desc = BC.mBuildingItem.mType == "fortress" ? "id_build" : "id_train";
			CityCircleBtnPara para = new CityCircleBtnPara (
				AtlasType.Gui_2
				, "btn_finish_train"
				, desc
				, new EventDelegate (() => {
				BarracksManager.Instance.CollectBuilding (BC.mBuildingID);
			})
				, true
				);
			CollectionUIManager.Instance.OpenCollectionUI (BC.transform, para, CollectionUIManager.CollectionType.TrainSoldier);
		}
	}

	private void CheckForgeCollection (BuildingController BC)
	{
		if (null != BC && BC.mBuildingItem.mInBuilding && null == BC.GetComponentInChildren<CollectionUI> ()) {
			string desc =  BC.mBuildingItem.mType == "forge" ? "id_build" : "id_train";
			CityCircleBtnPara para = new CityCircleBtnPara (
				                         AtlasType.Gui_2
				                         , "btn_finish_forging"
				                         , desc
				                         , new EventDelegate (() => {
				EquipmentManager.Instance.CollectEquipment((bool arg1, object arg2) => {
					
					if (arg1)  {
						// The callback expects "equip_id" in the result, and int.Parse throws if
						// the value is not numeric.
						Hashtable t = arg2 as Hashtable;
						UIManager.inst.OpenPopup("Equipment/EquipmentForgeSuccessfullyPopup", 
						                         new EquipmentForgeSuccessfullyPopup.Parameter(){equipmenID = int.Parse(t["equip_id"].ToString())});
					}
				});
			})
				                         , true
				                         );
			CollectionUIManager.Instance.OpenCollectionUI (BC.transform, para, CollectionUIManager.CollectionType.TrainSoldier);
		}
	}
	
	//preView
	public void CreateBuildingPreview (string buildingType, int slotid)
	{
		// Only one preview exists at a time. Any earlier one is removed first and its plot shown
		// again.
		DeleteBuildingPreview ();
		// GetRawBuilding returns null for unknown types, so this line throws for them.
		bp = GetRawBuilding (buildingType, 1).GetComponent<BuildingController> ();

		Vector3 m = CityPlotController.GetPlotPos(slotid);
		// The preview is raised to z = -100 so it draws above existing buildings.
		m.z = -100; //to make sure the preview is closest to camera
		bp.transform.position = m;
		bp.transform.localScale = Vector3.one;
		bp.SetMapLocation (slotid);
		CityPlotController.SetVisible (slotid, false);
	}
	
	//building constructed or cancled .so delete preview
	public void DeleteBuildingPreview ()
	{	
		if (null != bp) {
			// The plot is shown again before the preview is destroyed, because SlotID is read from
			// the preview.
			CityPlotController.SetVisible(bp.SlotID, true);
			bp.transform.parent = null;
			UnityEngine.Object.Destroy (bp.gameObject);
			bp = null;
		}
	}
	
	public void OnUpgradeBuilding (CityManager.BuildingItem buildingItem, bool hasjob)
	{
		switch (buildingItem.mType) {
		default:
			foreach (GameObject gobBuilding in this.gobBuildings) {
				BuildingController bc = gobBuilding.GetComponent<BuildingController> ();
				if (bc.IsID (buildingItem.mID)) {
					if (hasjob) {
						bc.ShowUpgradeAnim ();
					} else {
						bc.HideUpgradeAnim ();
					}
					
					bc.OnChanged ();
					
					break;
				}
			}
			break;
		}
	}
	
	public BuildingController GetUniversity ()
	{
		return GetBuildingByType ("university");
	}
	
	public BuildingController GetFortress ()
	{
		return GetBuildingByType ("fortress");
	}
	
	public BuildingController GetForge ()
	{
		return GetBuildingByType ("forge");
	}

	public BuildingController GetTrainBuildingbyUnitID (string unitID)
	{
		Unit_StatisticsInfo unit_StatisticsInfo = ConfigManager.inst.DB_Unit_Statistics.GetData (unitID);
		return GetBuildingByType(unit_StatisticsInfo.FromBuildingType);
	}
	
	public string GetBuildingTypebyUnitID (string unitID)
	{
		return ConfigManager.inst.DB_Unit_Statistics.GetData (unitID).FromBuildingType;
	}
	
	public List<BuildingController> GetHospitals ()
	{
		List<BuildingController> bcs = new List<BuildingController>();
		foreach (var obj in gobBuildings)
		{
			var bc = obj.GetComponent<BuildingController>();
			if(bc == null || bc.mBuildingItem == null)
			{
				continue;
			}
			// Only hospitals with no running job (mBuildingJobID == 0) are returned.
			if(bc.mBuildingItem.mType == "hospital" && bc.mBuildingItem.mBuildingJobID == 0)
			{
				bcs.Add(bc);
			}
		}
		return bcs;
	}
	
	public BuildingController GetBuildingByType (string type)
	{
		foreach (var gobBuilding in gobBuildings) {
			BuildingController bc = gobBuilding.GetComponent<BuildingController> ();
			if (bc.mBuildingItem != null && bc.mBuildingItem.mType == type)
				return bc;
		}
		return null;
	}

	public List<BuildingController> GetBuildingsByType (string type)
	{
		List<BuildingController> res = new List<BuildingController> ();
		foreach (var gobBuilding in gobBuildings) {
			BuildingController bc = gobBuilding.GetComponent<BuildingController> ();
			if (bc.mBuildingItem != null && bc.mBuildingItem.mType == type)
				res.Add (bc);
		}
		// The result is ordered from lowest level to highest.
		res.Sort ((bc1, bc2) => {
			if (bc1.mBuildingItem.mLevel < bc2.mBuildingItem.mLevel)
				return -1;
			else if (bc1.mBuildingItem.mLevel > bc2.mBuildingItem.mLevel)
				return 1;
			else
				return 0;
		});
		return res;
	}
	
	public BuildingController GetBuildControllerFromBuildingItem (CityManager.BuildingItem buildingItem)
	{
		if (buildingItem == null)
			return null;
		BuildingController bc = null;
		switch (buildingItem.mType) {
		default:
			foreach (var gobBuilding in this.gobBuildings) {
				BuildingController BC = gobBuilding.GetComponent<BuildingController> ();
				if (null != BC && BC.IsID (buildingItem.mID)) {
					bc = BC;
					break;
				}
			}
			break;
		}
		return bc;
	}
	
	public BuildingController GetBuildControllerFromBuildingID (long buildingid)
	{
		BuildingController bc = null;
		foreach (var gobBuilding in this.gobBuildings) {
			BuildingController BC = gobBuilding.GetComponent<BuildingController> ();
			if (null != BC && BC.IsID (buildingid)) {
				bc = BC;
				break;
			}
		}
		return bc;
	}

	/// <summary>
	/// This returns the resource building that will fill up soonest, or null if there is none.
	/// </summary>
	public BuildingControllerResource GetAlmostFullResourceBuilding ()
	{
		BuildingControllerResource bc = null;
		float time = float.MaxValue;

		foreach (var obj in gobBuildings) {
			BuildingControllerResource thisOne = obj.GetComponent<BuildingControllerResource>();
			if(null != thisOne)
			{
				float thisOneleft = thisOne.GetFullLeftTime();
				if(thisOneleft < time)
				{
					bc = thisOne;
					time = thisOneleft;
				}
			}
		}
		return bc;
	}
	
	public BuildingController GetBuildControllerFromBuildingInfo (BuildingInfo bi)
	{
		if (bi == null)
			return null;
		BuildingController bc = null;
		switch (bi.Building_Type) {
		default:
			foreach (var building in this.gobBuildings) {
				BuildingController BC = building.GetComponent<BuildingController> ();
				
				// Make sure it's the one we want because facility can upgrade multiple times at once.
				if (null != BC && BC.mBuildingItem != null && BC.mBuildingItem.mType == bi.Type && BC.mBuildingItem.mLevel == bi.Building_Lvl) {
					bc = BC;
					break;
				}
			}
			
			break;
		}
		return bc;
	}
	
	public void OnUpgradeFinished (string type, long buildingId)
	{
		foreach (var building in this.gobBuildings) {
			BuildingController bc = building.GetComponent<BuildingController> ();
			if (bc.IsID (buildingId)) {
				bc.UpgradeFinished (true);
				break;
			}
		}
	}
	
	public void OnUpgradeCancelled (string type, long buildingId)
	{
		switch (type) {
		default:
			foreach (var building in this.gobBuildings) {
				BuildingController bc = building.GetComponent<BuildingController> ();
				if (bc.IsID (buildingId)) {
					bc.UpgradeFinished (false);
					break;
				}
			}
			break;
		}
	}
	
	public void OnClearCity ()
	{
		CityPlotController.Clear ();	
	}
	
	public void OnDestroyBuilding (long buildingId, int slotid)
	{	
		BuildingController.UnselectBuilding ();

		foreach (var buiding in gobBuildings) {
			BuildingController bc = buiding.GetComponent<BuildingController>();
			if (bc.mBuildingID == buildingId) {
				CityPlotController.SetVisible (slotid, true);
				UnityEngine.Object.DestroyObject (buiding);
				// The loop stops right after Remove, which keeps the list from being changed while
				// it is still being iterated.
				gobBuildings.Remove (buiding);
				break;
			}
		}
	}

	public void OnTroopsTrained (string troopClass, int trainingCount)
	{
		UIManager.inst.toast.Show ("Troops have finished training.", null, 4f);
	}

	public void OnBuildingSelected (bool CanMove, bool CanDeconstruct, 
	                                bool CanUpgrade, bool CanTrainTroops, 
	                                bool CanPVEFight, bool CanResearch, 
	                                bool CanHospital, bool CanRally, 
	                                bool CanReinforce, bool CanTrade,
	                                bool CanHero, bool CanWatchtower,
	                                bool CanDefense, bool IsParadeGround)
	{
		OnShowActionButtons (CanMove, CanDeconstruct, CanUpgrade, CanTrainTroops,
		                     CanPVEFight, CanResearch, CanHospital,
		                     CanRally, CanReinforce, CanTrade,
		                     CanHero, CanWatchtower, CanDefense, IsParadeGround);
		PlaySound ();
	}

	private void PlaySound ()
	{
		if (BuildingController.mSelectedBuildingItem == null)
			return;
		switch (BuildingController.mSelectedBuildingItem.mType) {
		case "stronghold":
			AudioManager.Instance.PlaySound ("sfx_city_click_stronghold");
			break;
		case "university":
			AudioManager.Instance.PlaySound ("sfx_city_click_university");
			break;
		case "barracks":
			AudioManager.Instance.PlaySound ("sfx_city_click_barracks");
			break;
		case "fortress":
			AudioManager.Instance.PlaySound ("sfx_city_click_trap_factory");
			break;
		case "stables":
			AudioManager.Instance.PlaySound ("sfx_city_click_stables");
			break;
			
		case "range":
			AudioManager.Instance.PlaySound ("sfx_city_click_range");
			break;
			
		case "sanctum":
			AudioManager.Instance.PlaySound ("sfx_city_click_sanctum");
			break;
			
		case "workshop":
			AudioManager.Instance.PlaySound ("sfx_city_click_workshop");
			break;
			
		case "war_rally":
			AudioManager.Instance.PlaySound ("sfx_city_click_hall_of_war");
			break;
			
		case "hospital":
			AudioManager.Instance.PlaySound ("sfx_city_click_hospital");
			break;
			
		case "embassy":
			AudioManager.Instance.PlaySound ("sfx_city_click_embassy");
			break;
			
		case "walls":
			AudioManager.Instance.PlaySound ("sfx_city_click_wall");
			break;
			
		case "watchtower":
			AudioManager.Instance.PlaySound ("sfx_city_click_watchtower");
			break;
			
		case "marketplace":
			AudioManager.Instance.PlaySound ("sfx_city_click_merchant_guild");
			break;
			
		case "PARADEGROUND":
			AudioManager.Instance.PlaySound ("sfx_city_click_parade_ground");
			break;
			
		case "storehouse":
			AudioManager.Instance.PlaySound ("sfx_city_click_storehouse");
			break;
			
		case "forge":
			AudioManager.Instance.PlaySound ("sfx_city_click_forge");
			break;
			
		case "farm":
			AudioManager.Instance.PlaySound ("sfx_rural_click_farm");
			break;
			
		case "military_tent":
			AudioManager.Instance.PlaySound ("sfx_rural_click_military_tent");
			break;
			
		case "lumber_mill":
			AudioManager.Instance.PlaySound ("sfx_rural_click_sawmill");
			break;
			
		case "mine":
			AudioManager.Instance.PlaySound ("sfx_rural_click_mine");
			break;
			
		case "house":
			AudioManager.Instance.PlaySound ("sfx_rural_click_house");
			break;
			
		case "dragon_lair":
			AudioManager.Instance.PlaySound ("sfx_city_hero_altar");
			break;
			
		case "wish_well":
			AudioManager.Instance.StopAndPlaySound ("sfx_city_click_wishing_well");
			break;

		}
	}
	
	public void OnShowActionButtons (bool CanMove, bool CanDeconstruct, bool CanUpgrade, 
	                                 bool CanTrainTroops, bool CanPVEFight, 
	                                 bool CanResearch, bool CanHospital, 
	                                 bool CanRally, bool CanReinforce, bool CanTrade,
	                                 bool CanHero, bool CanWatchtower,
	                                 bool CanDefense, bool IsParadeGround)
	{		
		// The parade ground opens its own dialog and skips the circle menu, so it needs no
		// selected building item.
		if (IsParadeGround) {
			UIManager.inst.OpenDlg ("ParadeGroundDlg", null, true, true, true);
			AudioManager.Instance.PlaySound ("sfx_city_click_parade_ground");
			return;
		}

		if (BuildingController.mSelectedBuildingItem == null || null == BuildingController.mSelectedBuilding) {
			return;
		}
		BuildingController bc = BuildingController.mSelectedBuildingController;
		
		// close current circle menu (if any)
		UIManager.inst.CloseCityTouchCircle ();
		// add buttons for this building
		List<CityCircleBtnPara> btnlist = CityTouchCircle.Instance.TypeList;
		bc.AddActionButton (ref btnlist);
		HintPrefab hp = bc.GetComponentInChildren<HintPrefab> ();
		if (null != hp) {
			// hp.Para picks a button counted from the end of the list: n = 1 marks the last button
			// and n = 2 the one before it. A value of 0 or one beyond the list count marks
			// nothing.
			int n = Convert.ToInt32 (hp.Para);
			if (0 != n && n - 1 < btnlist.Count) {
				btnlist [btnlist.Count - n].needEffect = true;
			}
		}
		UIManager.inst.OpenCityTouchCircle (BuildingController.mSelectedBuilding.transform);
		// A new Twinkler is added on each selection, so selecting the same building again stacks
		// them.
		Twinkler twinkler = BuildingController.mSelectedBuilding.AddComponent<Twinkler> ();
		twinkler.Twinkle (Twinkler.Mode.LOOP);
		
		CityCamera cc = UIManager.inst.cityCamera;
		CityCamera.CameraArgs cameraArg = new CityCamera.CameraArgs ();
		cameraArg.zoomFactor = cc.zoomSmoothFactor;
		cameraArg.dragFactor = CMP.focusBuildingTime;
		// Drag smoothing is set to the map's focusBuildingTime while the circle menu is open. Zoom
		// keeps its current factor.
		cc.PushArg (cameraArg);
	}

	public void OnWallDefensePressed(){
		UIManager.inst.OpenDlg("Wall/WallDefense",null,true,true,true);
	}

	public void OnSignPressed()
	{
		UIManager.inst.OpenPopup ("Sign/SignPopup", null);
	}

	public void OnWishPressed()
	{
		UIManager.inst.OpenPopup ("WishWell/WishWellPopup", null);
	}

	public void OnDailyActivyPressed()
	{
		UIManager.inst.OpenDlg ("DailyActivy/DailyActiviesDlg", null, true, true, true);
	}

	public void ReSortBuildings ()
	{
        // An empty list returns early, so the sort and indexing below always have at least one
        // element.
        if (gobBuildings.Count == 0)
            return;
        
        // Sorts by local y, highest first, so the later z pass gives lower buildings smaller z and
        // draws them in front. The comparer never returns 0, so equal y values have no fixed
        // order.
        gobBuildings.Sort(delegate(GameObject p1, GameObject p2) 
            {
                Vector3 p1lp = p1.transform.localPosition;
    			if (p2.transform.localPosition.y < p1lp.y)
    				return -1;
                return 1;
        	}
    	);

        // This value is read but never used by the loop below.
        float fristIndex = gobBuildings[0].transform.localPosition.y;

        foreach (var obj in gobBuildings)
        {
            Vector3 lpos = obj.transform.localPosition;
		    // Depth comes from height on the map: z = y - buildingOffset. With the default offset
		    // of 2000, a building at y = 300 gets z = -1700 and one at y = 100 gets z = -1900,
		    // which puts it nearer the camera.
		    lpos.z = lpos.y;
            lpos.z -= buildingOffset;
		    obj.transform.localPosition = lpos;
        }
	}
	
	
	public void SetPlayerName ()
	{
		GameDataManager.inst.LockScrolling ();
		NameEntryDlg nameentry = NGUITools.AddChild (GameObject.Find ("/UIManager/UI Root"), AssetManager.Instance.HandyLoad ("Prefab/City/NameEntryDlg", null) as GameObject).GetComponent<NameEntryDlg> ();
		nameentry.Show (() => {			
			GameDataManager.inst.UnlockScrolling ();
		});
	}
	
	public void OnCityMapClicked ()
	{
		// Taps are ignored while the camera locks input or before the engine is ready.
		if (!UIManager.inst.cityCamera.IsInputLocked() && GameEngine.IsAvailable) {
			BuildingController.UnselectBuilding ();

			// Uses the current NGUI touch position, so this runs only inside an NGUI click event.
			Ray touchRay = UIManager.inst.cityCamera.GetComponent<Camera>().ScreenPointToRay(UICamera.currentTouch.pos);
			RaycastHit ri;
			// The ray hits only the tile layer. On a miss, ri.point stays at its zero default, so
			// the effect plays at the origin.
			Physics.Raycast(touchRay, out ri, Mathf.Infinity, 1 << GameEngine.Instance.TileLayer);
			Vector3 mouseCilckPoint = ri.point;
			// The effect is moved 10 units toward the camera so it draws over the tiles.
			mouseCilckPoint.z -= 10;
			clickEffectMountPoint.transform.position = mouseCilckPoint;
			VfxManager.Instance.CreateAndPlay(EffectPath + "fx_shubiaodianji", clickEffectMountPoint.transform);
		}
	}
	
	public void OnLoadWorldMap ()
	{
		BuildingController.UnselectBuilding ();
		mPublicHUD.SwitchToPart (GAME_LOCATION.LOADING);
		cityTroopAnimManager.ClearTroops ();
		// The camera is checked for null because this can run while the UI is being torn down.
		if (null != UIManager.inst && null != UIManager.inst.cityCamera)
			UIManager.inst.cityCamera.gameObject.SetActive (false);
		GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
	}
	

	
	void Start()
	{
		// The first restore zoom falls back to the camera's starting zoom until a focus is
		// recorded.
		cp.zoom = UIManager.inst.cityCamera.zoomStartDis;
	}

	
	public bool Initialized { get; protected set; }
	
	/// <summary>
	/// Three loads run side by side: the HUD, the background and the map. Whichever finishes last
	/// calls the callback and OnCityLoadFinish, so they run once when all three succeed. If any
	/// load fails, they never run.
	/// </summary>
	public IEnumerator PreloadCity (Action callback)
	{
		bool bgloadfinish = false;
		bool maploadfinish = false;
		bool publicHudfinish = false;

		UIManager.inst.InitPublicHud (obj => {
			mPublicHUD = obj;
			mPublicHUD.SwitchToPart (GAME_LOCATION.CITY);					
			if (UIManager.inst != null) {
				UIManager.inst.Init ();
			}
			publicHudfinish = true;
			if (maploadfinish && bgloadfinish) {
				callback ();
				OnCityLoadFinish ();
			}
		}
		);
		
		// The short waits spread the bundle loads over separate frames.
		yield return new WaitForSeconds(0.01f);
		
		BundleManager.Instance.LoadBasicBundle("static+citybase");
		AssetManager.Instance.LoadAsync(bgPath, (bg, ret) => {
			if (true == ret) {
				citybggo = UnityEngine.Object.Instantiate(bg) as GameObject;
				citybggo.transform.localPosition = Vector3.zero;
				citybggo.transform.localScale = Vector3.one;
				UIManager.inst.cityCamera.gameObject.SetActive(true);
				AssetManager.Instance.UnLoadAsset(bgPath);
				bgloadfinish = true;
				if (maploadfinish && publicHudfinish) {
					callback.Invoke();
					OnCityLoadFinish ();
				}
			} else {
				return;
			}
		});
		
		yield return new WaitForSeconds(0.01f);

		BundleManager.Instance.LoadBasicBundle("static+citybuildings");
		BundleManager.Instance.LoadBasicBundle("static+walls");

		AssetManager.Instance.LoadAsync(citymapPath, (obj, ret) => {
			if (true == ret) {
				GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
				mCMP = go.GetComponent<CityMapPrefabs>();
				mCMP.name = "CityMap";
				m_MapRoot = mCMP.transform.FindChild("MapRoot").gameObject;
				buildingRoot = m_MapRoot.transform.FindChild("buildings");

				// Handlers are attached before BuildCityFromDB, so the creation events it raises
				// reach OnCreateBuilding.
				CityManager.inst.onCreateBuilding += new CityManager.OnCreateBuilding(this.OnCreateBuilding);
				CityManager.inst.onUpgradeBuilding += new CityManager.OnUpgradeBuilding(this.OnUpgradeBuilding);
				CityManager.inst.onUpgradeFinished += new CityManager.OnUpgradeFinished(this.OnUpgradeFinished);
				CityManager.inst.onUpgradeCancelled += new CityManager.OnUpgradeFinished(this.OnUpgradeCancelled);
				CityManager.inst.onClearCity += new CityManager.OnClearCity(this.OnClearCity);
				CityManager.inst.onDestroyBuilding += new CityManager.OnDestroyBuilding(this.OnDestroyBuilding);

				CityManager.inst.BuildCityFromDB();
				AssetManager.Instance.UnLoadAsset(citymapPath);
				maploadfinish = true;
				if (bgloadfinish && publicHudfinish) {
					callback.Invoke();
					OnCityLoadFinish ();
				}
			} else {
				return;
			}
		});

	}

	
	private void OnCityLoadFinish ()
	{
		BroadcastOpeningCinematic ();
	}
	
	public void Init ()
	{	
		AudioManager.Instance.PlayBGM ("bgm_city2");
		// Init runs again after returning to the city. It only refreshes building stats and troops
		// and does not set up subscriptions a second time.
		if (Initialized) {
			foreach (var building in gobBuildings) {
				BuildingController bc = building.GetComponent<BuildingController>();
				bc.RefreshStats();
			}
			paradeGroundManager.FreshCityTroops();
		} else {
			InitCity ();
		}
	}
	
	private void InitCity ()
	{
		cityTroopAnimManager = mCMP.GetComponent<CityTroopsAnimManager> ();
		paradeGroundManager = mCMP.transform.FindChild ("ParadeGround").gameObject.GetComponent<ParadeGroundManager> ();
		paradeGroundManager.FreshCityTroops();
		cityTroopAnimManager.onTroopArraived += paradeGroundManager.AddMoreTroops;

		var rs = mCMP.GetComponentsInChildren<RuralBlock> ();
		foreach(var r in rs)
		{
			r.Init();
		}
		CMP.onCityMapClicked += this.OnCityMapClicked;
		
		// The plot handler list is cleared before subscribing, so only this handler receives plot
		// taps.
		CityPlotController.onPlotClicked = null;
		CityPlotController.onPlotClicked += this.OnPlotClicked;

		BuildingController mStrongholdBC = mCMP.mStrongholdBuilding.GetComponent<BuildingController> ();
		mStrongholdBC.onBuildingSelected += this.OnBuildingSelected;
		mStrongholdBC.onReSortBuildings += ReSortBuildings;
		if(!gobBuildings.Contains(mCMP.mStrongholdBuilding))
		{gobBuildings.Add (mCMP.mStrongholdBuilding);}
		
		BuildingController mWallsBC = mCMP.mWallBuilding.GetComponent<BuildingController> ();
		mWallsBC.onBuildingSelected += this.OnBuildingSelected;
		mWallsBC.onReSortBuildings += ReSortBuildings;
		if(!gobBuildings.Contains(mCMP.mWallBuilding))
		{gobBuildings.Add (mCMP.mWallBuilding);}
		
		BuildingController mParadeGroundBC = mCMP.mParadeGround.GetComponent<BuildingController> ();
		mParadeGroundBC.onBuildingSelected += this.OnBuildingSelected;
		mParadeGroundBC.onReSortBuildings += ReSortBuildings;
		if(!gobBuildings.Contains(mCMP.mParadeGround))
		{gobBuildings.Add (mCMP.mParadeGround);}
		
		BuildingController mParadeGroundWatchTowerBC = mCMP.mWatchTowerBuilding.GetComponent<BuildingController> ();
		mParadeGroundWatchTowerBC.onBuildingSelected += this.OnBuildingSelected;
		mParadeGroundWatchTowerBC.onReSortBuildings += ReSortBuildings;
		if(!gobBuildings.Contains(mCMP.mWatchTowerBuilding))
		{gobBuildings.Add (mCMP.mWatchTowerBuilding);}
		
		BuildingController mDragonLairBC = mCMP.mDragonLairBuilding.GetComponent<BuildingController> ();
		mDragonLairBC.onBuildingSelected += this.OnBuildingSelected;
		mDragonLairBC.onReSortBuildings += ReSortBuildings;
		if(!gobBuildings.Contains(mCMP.mDragonLairBuilding))
		{gobBuildings.Add (mCMP.mDragonLairBuilding);}
		
		if (!SettingManager.Instance. IsEnvironmentOff) {
			AssetManager.Instance.LoadAsync(animPath, (obj, ret) => {
				cityanimgo = UnityEngine.Object.Instantiate(obj) as GameObject;
				cityanimgo.transform.localPosition = Vector3.zero;
				// If the city was hidden while the animation loaded, the animation starts at zero
				// scale, matching how Hide and Show scale it.
				if(mCMP.gameObject.activeSelf)
				{
					cityanimgo.transform.localScale = Vector3.one;
				}
				else
				{
					cityanimgo.transform.localScale = Vector3.zero;
				}
				AssetManager.Instance.UnLoadAsset(animPath);
				});
			AssetManager.Instance.LoadAsync(effectPath, (obj, ret) => {
				GameObject go = Utils.DuplicateGOB(obj as GameObject, mCMP.transform);
				AssetManager.Instance.UnLoadAsset(effectPath);
				});
		}

		GameEngine.Instance.GameModeReady ();

			

		if (null != mPublicHUD) {
			mPublicHUD.onWorldMapBtnPressed += (this.OnLoadWorldMap);
			mPublicHUD.onInfoBtnPressed += (this.OnBuildingInfoPressed);
			mPublicHUD.onUpgradeBtnPressed += (this.OnUpgradeBuildingPressed);
			mPublicHUD.onTrainBtnPressed += (this.OnTrainTroopsPressed);
			mPublicHUD.onHospitalBtnPressed += (this.OnHospitalBtnPressed);
			mPublicHUD.onRallyBtnPressed += (this.OnRallyBtnPressed);
			mPublicHUD.onReinforceBtnPressed += (this.OnReinforceBtnPressed);
			mPublicHUD.onBlacksmithBtnPressed += (this.OnBlacksmithPressed);
			mPublicHUD.onGamblingBtnPressed += (this.OnGamblingPressed);
			mPublicHUD.onResearchBtnPressed += (this.OnResearchBtnPressed);
			mPublicHUD.onTradeBtnPressed += (this.OnTradeBtnPressed);
		}
		
		
		clickEffectMountPoint = new GameObject("click");
		clickEffectMountPoint.transform.parent = MapRoot.transform;
		idleEffectGOB = AssetManager.Instance.HandyLoad(EffectPath + idleEffect, null) as GameObject;
		// Collection effects are parked at y = -5000, off the visible map, until they are used.
		Vector3 pos = new Vector3(0, -5000, 0);
		
		foodCollectionGOB = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(EffectPath + foodCollectionAnim, null)) as GameObject;
		foodCollectionGOB.transform.parent = MapRoot.transform;
		foodCollectionGOB.transform.position = pos;
		
		woodCollectionGOB = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(EffectPath + woodCollectionAnim, null)) as GameObject;
		woodCollectionGOB.transform.parent = MapRoot.transform;
		woodCollectionGOB.transform.position = pos;
		
		oreCollectionGOB = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(EffectPath + oreCollectionAnim, null)) as GameObject;
		oreCollectionGOB.transform.parent = MapRoot.transform;
		oreCollectionGOB.transform.position = pos;
		
		silverCollectionGOB = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(EffectPath + silverCollectionAnim, null)) as GameObject;
		silverCollectionGOB.transform.parent = MapRoot.transform;
		silverCollectionGOB.transform.position = pos;
		
		CityManager.inst.CalculateUpKeep ();
		
		UIManager.inst.GetComponent<FingerUpDetector> ().OnFingerUp += HandleOnFingerEvent;
		mPortCollectionObject = MessageHub.inst.GetPortByAction ("City:collectResource");
		
		DB.DBManager.inst.DB_hero.onDataChanged += OnInfoChanged;
		DB.DBManager.inst.DB_Dragon.onDataChanged += OnInfoChanged;
		UIManager.inst.onPublicHudStateChange += OnPublicHudShow;
		UIManager.inst.splashScreen.onSplashScreenHide += OpenDragonLevelUpPopUp;
		UIManager.inst.splashScreen.onSplashScreenHide += OpenLordLevelUpPopUp;
		UIManager.inst.splashScreen.onSplashScreenHide += OpenPackagePopUp;
		UIManager.inst.splashScreen.onSplashScreenHide += OpenSignInPopUp;

		BuildingControllerDragonLair lair = CMP.mDragonLairBuilding.GetComponent<BuildingControllerDragonLair>();
		CityManager.BuildingItem bi = lair.mBuildingItem;
		if (null != bi) {
			if (PlayerData.inst.dragonData == null) {
				// Without dragon data the lair gets an egg loaded asynchronously. Otherwise it
				// gets the dragon.
				AssetManager.Instance.LoadAsync (dragoneggpath,lair.InitDragonEgg);
			} else {
				lair.InitDragon();
			}
		}
		Initialized = true;
	}

	public void Dispose ()
	{
		if (null != mCMP) {
			// At once, so that the buildings let go of the DB tables before a restart disposes them.
			UnityEngine.Object.DestroyImmediate (mCMP.gameObject);
			mCMP = null;
		}
	}
	
	private void BroadcastOpeningCinematic ()
	{
		// The opening cinematic (once a device) and the beginner tutorial from its saved point,
		// unless the point is "finished" or the tutorial is skipped.
		if (NewTutorial.skipTutorial)
			return;
		NewTutorialRecord rec = NewTutorial.Instance.GetNewRecord ();
		string str = NewTutorial.Instance.GetRecordPoint ("beginner");
		if ("finished" != str) {
			GameEngine.Instance.PlayOpeningCinematic ();
			NewTutorial.Instance.InitTutorial ("beginner");
			NewTutorial.Instance.LoadTutorialData (str);
		}
	}

	public List<long> CollectionList {
		get {
			return collectionList;
		}
	}
	List<long> collectionList = new List<long> ();
	private void OnInfoChanged (long id)
	{
		// Popups are checked only for the player's own id and when no dialog covers the city.
		if (PlayerData.inst.uid == id && 0 == UIManager.inst.dialogStackCount) {
			OpenDragonLevelUpPopUp ();
			OpenLordLevelUpPopUp ();
		}
	}

	private void OnPublicHudShow (bool show)
	{
		if (show) {
			OpenDragonLevelUpPopUp ();
			OpenLordLevelUpPopUp ();
		}
	}

	public void OpenLordLevelUpPopUp()
	{


		// With no stored record, the notified level defaults to 1. The popup shows the level after
		// the recorded one, for example record 3 and hero level 5 opens level 4, and the rest come
		// one at a time on later triggers.
		int record = 1;
		var rec = DBManager.inst.DB_Stats.Get("last_notify_level");
		var hdata = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
		if (rec != null)
		{
			record = (int)rec.count;
		}
		if (record < hdata.level)
		{
			// The last argument is the queue priority: dragon 0, lord 1, sign-in 2.
			UIManager.inst.priorityPopupQueue.OpenPopup("LordLevelUp", new LordLevelUp.Parameter() {level = record + 1 }, 1);
		}
	}


	public void OpenDragonLevelUpPopUp()
	{
		int record = 1;
		var rec = DBManager.inst.DB_Stats.Get("last_notify_dragon_level");
		// Without dragon data for the player there is nothing to announce.
		if(!DBManager.inst.DB_Dragon.Datas.ContainsKey(PlayerData.inst.uid))
		{
			return;
		}
		var ddata = DBManager.inst.DB_Dragon.Datas[PlayerData.inst.uid];
		
		if (rec != null)
		{
			record = (int)rec.count;
		}
		if(record < ddata.Level)
		{
			UIManager.inst.priorityPopupQueue.OpenPopup("Dragon/DragonLevelupPopup", new DragonLevelUpPopup.Parameter() { level = record + 1 },0);
		}
	} 

	public void OpenSignInPopUp ()
	{
		if(TutorialManager.Instance.IsRunning)
		{ 
			return;
		}
		if (!Utils.IsSignedIn ()) {
			UIManager.inst.priorityPopupQueue.OpenPopup("Sign/SignPopup", null, 2);
		} else {
			ActivityStartNotifyPopup.Parameter parameter =null;

			if(ActivityManager.Intance.knightData.isContainActivity
			   && NetServerTime.inst.ServerTimestamp - ActivityManager.Intance.loc_knightShowTime > 86400)
			{
				parameter = new ActivityStartNotifyPopup.Parameter();
				parameter.isKnight = true;
				PlayerPrefs.SetInt("activity_kngith_start_show_time",NetServerTime.inst.ServerTimestamp);
				PlayerPrefs.Save();
				
			}
			else if(ActivityManager.Intance.CurrentTimeLimitActivity != null
			        &&NetServerTime.inst.ServerTimestamp - ActivityManager.Intance.loc_goldShowTime > 86400)
			{
				parameter = new ActivityStartNotifyPopup.Parameter();
				parameter.isKnight = false;
				PlayerPrefs.SetInt("activity_gold_show_time",NetServerTime.inst.ServerTimestamp);
				PlayerPrefs.Save();
			}


			if(parameter != null)
			{
				UIManager.inst.OpenPopup("Activity/ActivityStartNotifyPopup",parameter);

				// An activity notice takes the place of the package offer for this showing.
				return;
			}



			if (PlayerData.inst.playerCityData.level >= 10)
			{
				int last_login = PlayerPrefs.GetInt("last_login");
				// last_login is rounded down to midnight UTC of its day. For example 90000 becomes
				// 86400, and the offer shows once the server time is more than a day past that.
				int day = (last_login / 86400) * 86400;
				int time_distance = NetServerTime.inst.ServerTimestamp - day;
				if (time_distance > 86400)
				{
					Utils.ShowRecommendedIAPPackagePopup();
				}
			}
		}
	}
	public void OpenPackagePopUp()
	{
		if (PlayerData.inst.playerCityData.level >= 10)
		{
			int last_login = PlayerPrefs.GetInt("last_login");
			int day = (last_login / 86400) * 86400;
			int time_distance = NetServerTime.inst.ServerTimestamp - day;
			if (time_distance > 86400)
			{
				Utils.ShowRecommendedIAPPackagePopup();
			}
		}
	}
	private void HandleOnFingerEvent (FingerEvent eventData)
	{
		// Pending collections are sent in one batch only when no dialog is open. The list is
		// cleared once the request is sent.
		if (0 == UIManager.inst.dialogStackCount) {
			UIManager.inst.cityCamera.LockInput = false;
			if (collectionList.Count > 0) {
				Hashtable resultData = new Hashtable ();
				resultData ["building_ids"] = collectionList.ToArray ();					
				mPortCollectionObject.SendRequest (resultData);
				collectionList.Clear ();
			}
		}
	}

	private void OnHeroInfoChanged (long id)
	{
		if (PlayerData.inst.uid == id && 0 == UIManager.inst.dialogStackCount) {
			OpenLordLevelUpPopUp ();
		}
	}
	
	public void Show ()
	{
		// Show and Hide do nothing before InitCity has run, since the map and background may not
		// exist yet.
		if (Initialized) {
			this.gameObject.SetActive (true);
			mCMP.gameObject.SetActive (true);
			citybggo.SetActive (true);
			if (null != cityanimgo) {
				cityanimgo.transform.localScale = Vector3.one;
			}
			UIManager.inst.cityCamera.gameObject.SetActive (true);
			mPublicHUD.SwitchToPart (GAME_LOCATION.CITY);

		}
	}
	
	public void Hide ()
	{
		if (Initialized) {
			this.gameObject.SetActive (false);
			mCMP.gameObject.SetActive (false);
			citybggo.SetActive (false);
			if (null != cityanimgo) {
				cityanimgo.transform.localScale = Vector3.zero;
			}
			UIManager.inst.cityCamera.gameObject.SetActive (false);
			BuildingController.UnselectBuilding ();
		}
	}

	public void Teleport2Lord(Coordinate tar)
	{
		if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode)
		{
			// From the city, the world map loads behind a cloud cover before teleport mode begins.
			// On the world map, teleport mode begins right away.
			UIManager.inst.cloud.CoverCloud(() => 
			{
				OnLoadWorldMap();
				PVPSystem.inst.Map.EnterTeleportMode(tar, TeleportMode.ADVANCE_TELEPORT);
				PVPSystem.inst.Map.GotoLocation(tar, false);
			});
		}
		else if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
		{
			PVPSystem.inst.Map.EnterTeleportMode(tar, TeleportMode.ADVANCE_TELEPORT);
			PVPSystem.inst.Map.GotoLocation(tar, false);
		}
	}
}
