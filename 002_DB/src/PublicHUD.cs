/*
 * Drives the always-present heads-up display: gold, four resource bars, VIP level, city power and
 * the alliance, items and mail badges. It also switches which panel groups are visible for the
 * city, kingdom, world and mini-map views, and relays button presses to public Action fields that
 * other code fills. Start fills the display from the player's rows and subscribes to user, city,
 * hero, research and player-stat events, while OnCreate subscribes the alliance, march, rally,
 * watchtower, job and purchase handlers; OnFinalize removes both sets. Badge counts are recomputed
 * from scratch on each relevant event, and after its first activation the HUD is hidden by moving
 * it off-screen.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using DB;
using UI;

public class PublicHUD : UI.Hud
{
	// Constants
	private const string POWER_UP = "Prefab/VFX/fx_power2";

	#region Private Fields
	// Components of the HUD
	public UIPanel panelHUD;
	public UIWidget resourceContainer;
	/// <summary>
	/// The Set methods for these four bars write the same values into mPlayerResourceData, and
	/// OnMarchOwerRemove plays gain animations on them.
	/// </summary>
	public HUDResource mSilver;
	public HUDResource mFood;
	public HUDResource mWood;
	public HUDResource mOre;
	public UILabel mGoldValue;	
	public UILabel mMailCount;

	/// <summary>
	/// Each badge object is hidden when its count is zero; the Count label beside it is written
	/// only while the badge is shown.
	/// </summary>
	public GameObject mAllianceBadge;
	public UILabel mAllianceBadgeCount;
	public GameObject mItemsBadge;
	public UILabel mItemsBadgeCount;
	public GameObject mMailBadge;
	public UILabel mMailBadgeCount;
	public UILabel mVIPLevel;
	public GameObject PowerVIPUI;
	public GameObject VIPGameobject;
	/// <summary>
	/// Reset to null by ClearOldDelegates together with the middle-button hooks below.
	/// </summary>
	public Action onQuestBtnPressed;
	public Action onMoveBuildingCancelPressed;

	public GameObject partPublic;
	public GameObject partCity;
	public GameObject partKingdom;
	public GameObject partMoveBuilding;
	public GameObject partMiniMap;
	public QuestCounter counter;
	/// <summary>
	/// Created here so the serialized CityButtons group is never null, even before the inspector
	/// assigns its roots.
	/// </summary>
	public PublicHUD.CityButtons mCityButtons = new PublicHUD.CityButtons();

	public string Separate_Line_0 = "------------------------------------------------------------------------";
	#region the management of the upper left head

	public UILabel mCityPower;
	public HeroMiniDlg heroMiniDlg;
	public ChatMiniDlg chatMiniDlg;
	public TalentMiniDlg talentMiniDlg;
	#endregion
	#region the middle button management
	/// <summary>
	/// Hooks that the matching On...BtnPressed methods invoke when not null. InitCity adds the
	/// world-map loader to onWorldMapBtnPressed, and ClearOldDelegates sets every hook in this
	/// group back to null.
	/// </summary>
	public System.Action onBuildPressed;
	public System.Action onWorldMapBtnPressed;
	public System.Action onInfoBtnPressed;
	public System.Action onTrainBtnPressed;
	public System.Action onBarracksResearchBtnPressed;
	public System.Action onUpgradeBtnPressed;
	public System.Action onBlacksmithBtnPressed;
	public System.Action onGamblingBtnPressed;
	public System.Action onResearchBtnPressed;
	public System.Action onHospitalBtnPressed;
	public System.Action onRallyBtnPressed;
	public System.Action onReinforceBtnPressed;
	public System.Action onTradeBtnPressed;

	
	public UIButton mInfoBtn;
	public UIButton mTrainBtn;
	public UIButton mUpgradeBtn;
	public UIButton mCampainBtn;
	public UIButton mBlacksmithBtn;
	public UIButton mInventoryBtn;
	public UIButton mResearchBtn;

	public string Separate_Line_1 = "-----------------------------------------------------------------------";
	#endregion

	#region move building management
	#endregion

	#region kingdom management
	public UILabel CurrentX;
	public UILabel CurrentY;
	public GameObject CoordinatesUI;
	public UIButton CityBtn;
	public WatchtowerAlarm WatchtowerBtn;

	public DistanceMarker CityLocationMarker;

	public GameObject KingdomSpin;

	public string Separate_Line_2 = "-----------------------------------------------------------------------";
	#endregion

	#region world management
	/// <summary>
	/// Hooks for the world and kingdom views. ClearOldDelegates does not reset this group, so
	/// handlers added here stay until removed by their owner. onWorldViewBtnPressed is invoked by
	/// WorldButtonClicked, not by OnWorldViewBtnPressed.
	/// </summary>
	public System.Action onWorldViewBtnPressed;
	public System.Action onKingdomViewBtnPressed;
	public System.Action onCityViewBtnPressed;
	public System.Action onMarchesBtnPressed;
	public System.Action onEventsBtnPressed;
	public System.Action onHelpBtnPressed;
	public System.Action onBookmarkBtnPressed;
	public System.Action onSearchBtnPressed;
	public System.Action onWorldSearchBtnPressed;
	public System.Action onQuickSearchBtnPressed;

	// BEGIN WORLD MAP BUTTONS
	public UIToggle MonsterToggle;
	public UIToggle MiniWonderToggle;
	public UIToggle AllianceToggle;
	public UIToggle ResourceToggle;
	public UIButton KingdomButton;
	public UIButton WorldButton;
	public GameObject MiniMapLegend;

	// END WORLD MAP BUTTONS

	// BEGIN MINIMAP buttons
	public UILabel KingdomName;
	/// <summary>
	/// Zero means no kingdom is known yet; the first valid coordinate sets it without showing a
	/// toast.
	/// </summary>
	private int m_CurrentKingdom;
	/// <summary>
	/// Kingdom that last got a transition toast; a toast is shown only when the new kingdom differs
	/// from it.
	/// </summary>
	private int m_LastKingdomToast;
	// END MINIMAP buttons

	public string Separate_Line_3 = "------------below for goto function--------------------------------";
	#endregion

	/// <summary>
	/// Mirror of the values last passed to SetGold and the four resource setters.
	/// </summary>
	public PlayerResourceData mPlayerResourceData = new PlayerResourceData();
	/// <summary>
	/// Local offset from which the resource gain animations start when a returning march is
	/// removed.
	/// </summary>
	private Vector3 pos = new Vector3(0, -170, 0);

	/// <summary>
	/// Slot indices into m_VFXHandles and m_VFXPaths. Both arrays are sized by hand to one entry,
	/// so a new slot needs an entry in each array.
	/// </summary>
	private enum VisualEffect
	{
		POWER_UP = 0,
		COUNT,
	}
	
	/// <summary>
	/// A handle of -1 marks an empty slot; StopCurrentEffect deletes only non-negative handles and
	/// then writes -1 back.
	/// </summary>
	private long[] m_VFXHandles = new long[]{-1};
	private static string[] m_VFXPaths = new string[]{POWER_UP,};

	public GameObject mQuestBtn;
	public GameObject mAllianceBtn;
	public GameObject mKingdomBtn;
	public GroupQuestBtn mGroupQuestBtn;

	public string Separate_Line_4 = "------------ below for build queue --------------------------------";
	public BuildQueueUI buildQueueUI;
	#endregion

	/// <summary>
	/// True between _Show and _Hide; the GameObject itself stays active while hidden.
	/// </summary>
	public bool IsShow
	{
		get { return this.isShow; }
	}

	/// <summary>
	/// On the first show the object is activated. On later shows it is already active, because
	/// _Hide never deactivates it, so only its position is reset to undo _Hide's offset.
	/// </summary>
	protected override void _Show(UI.UIControler.UIParameter orgParam)
	{
		if(this.gameObject.activeSelf)
		{
			this.transform.localPosition = Vector3.zero;
		}
		else
		{
			this.gameObject.SetActive(true);
		}
		this.isShow = true;
		this.OnShow(orgParam);
	}

	/// <summary>
	/// Moves the HUD to x = -100000 instead of deactivating it, so the object keeps running and
	/// _Show only needs to put it back at zero.
	/// </summary>
	protected override void _Hide(UI.UIControler.UIParameter orgParam)
	{
		this.isShow = false;
		this.transform.localPosition = new Vector3(-100000, 0, 0);
		this.OnHide(orgParam);
	}

	public void Awake()
	{
	}

	/// <summary>
	/// Sets counter to null after disposing it, so a second call does nothing.
	/// </summary>
	public void Dispose()
	{
		if (counter != null)
		{
			counter.Dispose();
			counter = null;
		}    
	}

	private bool isShow;

	/// <summary>
	/// The Init calls run before the name and icon tables are loaded, and the alliance badge is
	/// counted last, after InitPublic has subscribed to the data events; the mail badge waits for
	/// the server's unread count.
	/// </summary>
	private void Start()
	{
		InitPublic();
		InitCity();
		InitKingdom();

		NameManager.Instance.Initialize(GameEngine.Instance.nameLookupTable.text);
		IconManager.Instance.Initialize(GameEngine.Instance.iconLookupTable.text);

		UpdateAllianceBadgeCount();
		PlayerData.inst.mail.API.GetUnreadCount(OnUnreadMailCount);
	}

	/// <summary>
	/// The server counts the unread mails of each category; the badge shows their sum.
	/// </summary>
	private void OnUnreadMailCount(Hashtable countByCategory)
	{
		int count = 0;
		foreach (object value in countByCategory.Values)
		{
			// Each value is summed through Convert.ToInt32. For example, categories holding 2 and
			// 3 give 5 and show "5", while a total of 120 shows "99+".
			count += Convert.ToInt32(value);
		}
		SetMailBadgeCount(count);
	}

	/// <summary>
	/// Must be paired with OnFinalize, which removes each handler added here. The watchtower
	/// handlers are attached before WatchtowerUtilities.Init, so any events Init raises already
	/// reach this HUD.
	/// </summary>
	public override void OnCreate(UI.UIControler.UIParameter orgParam = null)
	{
		GameEngine.Instance.events.onResourceClicked += OnResourceClicked;
		GameEngine.Instance.events.onItemClicked += OnItemClicked;

		WatchtowerUtilities.onAdded += OnMarchAdded;
		WatchtowerUtilities.onRemoved += OnMarchRemoved;
		WatchtowerUtilities.onUpdate += OnMarchUpdate;
		WatchtowerUtilities.Init();

		AllianceManager.Instance.onInviteChanged += UpdateAllianceBadgeCount;
		AllianceManager.Instance.onHelpChanged += UpdateAllianceBadgeCount;
		AllianceManager.Instance.onJoin += OnJoinOrLeaveAlliance;
		AllianceManager.Instance.onLeave += OnJoinOrLeaveAlliance;
		AllianceManager.Instance.onPushLeave += OnPushLeaveAlliance;
		DBManager.inst.DB_March.onDataCreate += OnWarCreate;
		DBManager.inst.DB_March.onDataRemoved += OnWarRemoved;
		DBManager.inst.DB_March.onDataUpdate += OnWarUpdate;
		DBManager.inst.DB_March.onOwnerDataRemove += OnMarchOwerRemove;
		DBManager.inst.DB_Rally.onRallyDataCreated += OnWarCreate;
		DBManager.inst.DB_Rally.onRallyDataRemoved += OnWarRemoved;
		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
		IAPStorePackagePayload.Instance.OnPurchaseSucceed += OnPaymentSuccess;
		AllianceManager.Instance.onPushHelpResponse += OnPushHelpResponse;
	}

	/// <summary>
	/// Also removes the subscriptions that InitPublic made. GameEngine events are detached only
	/// while the engine is available and not shutting down; the other sources are detached
	/// unconditionally. CityManager.inst is checked because InitPublic subscribed only when it
	/// existed.
	/// </summary>
	public override void OnFinalize(UI.UIControler.UIParameter orgParam = null)
	{
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            GameEngine.Instance.events.onResourceClicked -= OnResourceClicked;
            GameEngine.Instance.events.onItemClicked -= OnItemClicked;
            GameEngine.Instance.events.onHeroStatChanged -= OnHeroStatChanged;
            GameEngine.Instance.events.onResearchStateChanged -= OnResearchStateChanged;
            GameEngine.Instance.events.onPlayerStatChanged -= OnPlayerPowerChanged;
        }

		WatchtowerUtilities.onAdded -= OnMarchAdded;
		WatchtowerUtilities.onRemoved -= OnMarchRemoved;
		WatchtowerUtilities.onUpdate -= OnMarchUpdate;
		WatchtowerUtilities.Deinit();

		AllianceManager.Instance.onInviteChanged -= UpdateAllianceBadgeCount;
		AllianceManager.Instance.onHelpChanged -= UpdateAllianceBadgeCount;
		AllianceManager.Instance.onJoin -= OnJoinOrLeaveAlliance;
		AllianceManager.Instance.onLeave -= OnJoinOrLeaveAlliance;
		AllianceManager.Instance.onPushLeave -= OnPushLeaveAlliance;
		DBManager.inst.DB_March.onDataCreate -= OnWarCreate;
		DBManager.inst.DB_March.onDataRemoved -= OnWarRemoved;
		DBManager.inst.DB_March.onDataUpdate -= OnWarUpdate;
		DBManager.inst.DB_March.onOwnerDataRemove -= OnMarchOwerRemove;
		DBManager.inst.DB_Rally.onRallyDataCreated -= OnWarCreate;
		DBManager.inst.DB_Rally.onRallyDataRemoved -= OnWarRemoved;
		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
		IAPStorePackagePayload.Instance.OnPurchaseSucceed -= OnPaymentSuccess;
		AllianceManager.Instance.onPushHelpResponse -= OnPushHelpResponse;
		DBManager.inst.DB_User.onDataUpdate -= OnPlayerStatChanged;
		DBManager.inst.DB_City.onDataChanged -= OnCityStatChanged;
		if (CityManager.inst != null)
		{
			CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
		}

		// Pairs with mGroupQuestBtn.Init in InitPublic.
		mGroupQuestBtn.Dispose();
	}

    /// <summary>
    /// A push naming the helper and the job. The help record is looked up by the player's alliance
    /// id, uid and that job id, and a four-second toast is shown only when the player has alliance
    /// data and the record exists.
    /// </summary>
    private void OnPushHelpResponse(object orgData)
    {
		Hashtable data = orgData as Hashtable;
		long jobId = 0;
		string name = string.Empty;
		DatabaseTools.UpdateData(data,"name", ref name);
		DatabaseTools.UpdateData(data, "job_id", ref jobId);
		var ally = PlayerData.inst.allianceData;
		if (ally != null)
		{
			var help = ally.helps.Get(PlayerData.inst.allianceId, PlayerData.inst.uid, jobId);
			if (help != null)
			{
				string content = GetHelpToastContent(name, help.trace);				
				UIManager.inst.toast.Show(content, null, 4f);
			}
		}
    }

    /// <summary>
    /// Builds the toast from the record's event_type. A missing trace or missing key logs an error
    /// and returns an empty string, as do event types without a case.
    /// </summary>
    private string GetHelpToastContent(string name, Hashtable ht)
    {
        
		if (ht == null || !ht.ContainsKey("event_type"))
		{
            Debug.LogError("[PublicHUD]GetHelpToastContent: missing event_type!");
			return string.Empty;
		}
		int eventType = 0;
        // If parsing fails, eventType stays 0 and that value is still cast to JobEvent.
        int.TryParse(ht["event_type"].ToString(), out eventType);
		JobEvent t = (JobEvent)eventType;
		switch (t)
		{
			case JobEvent.JOB_BUILDING_CONSTRUCTION:
				int buildingId = 0;
				int.TryParse(ht["building_internal_id"].ToString(), out buildingId);
				BuildingInfo building = ConfigManager.inst.DB_Building.GetData(buildingId);
				// Construction shows Building_Lvl + 1, the level being built toward, while
				// deconstruction below shows the current level through the same template.
				return string.Format(ScriptLocalization.Get("toast_help_received_upgrade", false), name, building.Building_Lvl + 1, ScriptLocalization.Get(building.Building_LOC_ID, false));
			case JobEvent.JOB_BUILDING_DECONSTRUCTION:
				int bId = 0;
				int.TryParse(ht["building_internal_id"].ToString(), out bId);
				BuildingInfo b = ConfigManager.inst.DB_Building.GetData(bId);
				return string.Format(ScriptLocalization.Get("toast_help_received_upgrade", false), name, b.Building_Lvl, ScriptLocalization.Get(b.Building_LOC_ID, false));
			case JobEvent.JOB_RESEARCH:
				int researchId = 0;
				int.TryParse(ht["research_id"].ToString(), out researchId);
				
				TechLevel techLevel = ResearchManager.inst.TechLevels[researchId];				
				return string.Format(ScriptLocalization.Get("toast_help_received_research", false), name, ScriptLocalization.Get(techLevel.Name, false));
			case JobEvent.JOB_HEALING_TROOPS:
				return string.Format(ScriptLocalization.Get("toast_help_received_heal", false), name);
			case JobEvent.JOB_FORGE:
				// Unlike the other branches, int.Parse here throws when equip_id is not numeric.
				int id = int.Parse(ht["equip_id"].ToString());				
				ConfigEquipmentMainInfo info = ConfigManager.inst.DB_EquipmentMain.GetData(id);				
				return string.Format(ScriptLocalization.Get("toast_help_received_forge", false), name, info.LocName);
			default:
				break;
		}
		return string.Empty;
    }

    /// <summary>
    /// March and rally events only trigger a recount, because the alliance war count is part of the
    /// alliance badge; the id is not used.
    /// </summary>
    private void OnWarCreate(long id)
	{
		UpdateAllianceBadgeCount();
	}

	private void OnWarUpdate(long id)
	{
		UpdateAllianceBadgeCount();
	}

	private void OnWarRemoved()
	{
		UpdateAllianceBadgeCount();
	}

	/// <summary>
	/// Runs when a march owned by this player is removed. The march row is still read here, and if
	/// it is found, each carried resource plays a gain animation on its bar. Keys other than the
	/// four resource names are skipped.
	/// </summary>
	private void OnMarchOwerRemove(long marchId)
	{		
		MarchData data = DBManager.inst.DB_March.Get(marchId);
		if (data != null)
		{
			if (data.resourcesInfo.resources != null)
			{					
				foreach (var resource in data.resourcesInfo.resources)
				{
                    switch (resource.Key)
                    {
					    case "food":							
							mFood.PlayIncreaseAnimaition(mFood.transform, pos, resource.Value);
							break;
					    case "wood":
							mWood.PlayIncreaseAnimaition(mWood.transform, pos, resource.Value);							
							break;
					    case "ore":
							mOre.PlayIncreaseAnimaition(mOre.transform, pos, resource.Value);
							break;
					    case "silver":
							mSilver.PlayIncreaseAnimaition(mSilver.transform, pos, resource.Value);
							break;
                        default:
                            break;
                    }
				}

			}
		}
	}

	/// <summary>
	/// The badge shows help requests plus alliance war count plus pending invites and applications;
	/// help and war are only counted when the player's alliance row is there (a join applies the
	/// player's new alliance id before the alliance's row).
	/// </summary>
	private void UpdateAllianceBadgeCount()
	{
		int helpCount = 0;
		int allianceWarCount = 0;
		int inviteAndApplyCount = 0;
		if (PlayerData.inst.allianceData != null)
		{
			helpCount = PlayerData.inst.allianceData.helps.GetValidHelpCount();
			allianceWarCount = GameEngine.Instance.marchSystem.allianceWarCount;
		}

		// Invites and applications are counted whether or not the player is in an alliance, and
		// only rows with status REQUEST count. For example, 2 valid helps, 1 war and 3 REQUEST
		// rows give 6; with no alliance data, the same 3 rows give 3.
		List<AllianceInvitedApplyData> inviteApplyRequest = DBManager.inst.DB_AllianceInviteApply.GetDataByUid(PlayerData.inst.uid);
		
		foreach (var data in inviteApplyRequest)
		{
			if (data.status == AllianceInvitedApplyData.Status.REQUEST)
			{
				inviteAndApplyCount++;
			}
		}
		
		SetAllianceBadgeCount(helpCount + allianceWarCount + inviteAndApplyCount);
	}

	public void OnQuestTipClick()
	{
	}

	public void OnWallDefensePressed()
	{
		// The city touch circle is closed before the dialog opens over it.
		CityTouchCircle.Instance.CloseSelf();
		UIManager.inst.OpenDlg("Wall/WallDefense", (UI.UIControler.UIParameter)null, true, true, true);
	}

	private void OnJoinOrLeaveAlliance()
	{
		UpdateAllianceBadgeCount();
	}

	/// <summary>
	/// The push payload is ignored; the badge is simply recounted.
	/// </summary>
	private void OnPushLeaveAlliance(object data)
	{
		UpdateAllianceBadgeCount();
	}

	private void OnMarchAdded(WatchEntity entity)
	{
		// The button always shows the entity that WatchtowerUtilities ranks first, not the one
		// just added.
		WatchtowerBtn.UpdateEntity(WatchtowerUtilities.GetPriorityEntity());
		AudioManager.Instance.PlayBGM("bgm_city_on_fire");
	}

	/// <summary>
	/// When no watched march remains, the city music returns and the button is hidden with both its
	/// building and button effects stopped. Otherwise the button moves to the next priority entity.
	/// </summary>
	private void OnMarchRemoved(WatchEntity entity)
	{
		if (!WatchtowerUtilities.IsAlive())
		{
			AudioManager.Instance.PlayBGM("bgm_city2");

			WatchtowerBtn.gameObject.SetActive(false);
			WatchtowerBtn.StopBuildingVfx();
			WatchtowerBtn.StopVfx();
		}
		else
		{
			WatchtowerBtn.UpdateEntity(WatchtowerUtilities.GetPriorityEntity());
		}
	}

	/// <summary>
	/// Same check as OnMarchRemoved, but it leaves the music and the building effect alone.
	/// </summary>
	private void OnMarchUpdate()
	{
		if (!WatchtowerUtilities.IsAlive())
		{
			WatchtowerBtn.gameObject.SetActive(false);
			WatchtowerBtn.StopVfx();
		}
		else
		{
			WatchtowerBtn.UpdateEntity(WatchtowerUtilities.GetPriorityEntity());
		}
	}

	#region Initializers

	private void InitCity()
	{
		// Bind button actions
		onWorldMapBtnPressed += CitadelSystem.inst.OnLoadWorldMap;
	}

	public void SetCityPower(int newPower)
	{
		this.mCityPower.text = Utils.FormatThousands(newPower.ToString());
	}

	/// <summary>
	/// The label text is always set. Its colour and the grey state of VIPGameobject change only
	/// when that object is assigned: yellow and normal for active VIP, grey otherwise.
	/// </summary>
	public void SetVIPLevel( int level)
	{
		this.mVIPLevel.text = "VIP : "+level.ToString();
		if(VIPGameobject != null)
		{
			if(PlayerData.inst.hostPlayer.VIPActive)
			{
				GreyUtility.Normal(VIPGameobject);
				mVIPLevel.color = Color.yellow;
			}
			else
			{
				GreyUtility.Grey(VIPGameobject);
				mVIPLevel.color = Color.grey;				
			}
		}
	}

	public void OnVIPButtonClicked()
	{
		UIManager.inst.OpenDlg("VIP/VipBaseDlg", null, true, true, true);
	}

	public void OnHeroBtnPressed()
	{
		LinkerHub.Instance.DisposeHint(this.transform);
		UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg", null, true, true, true);
	}

	/// <summary>
	/// The map is blocked when there are fewer than two farms, or exactly two and either is below
	/// level 1, unless the quest tutorial record reads "finished". Three or more farms never block
	/// it. For example, farms at levels 1 and 0 with the tutorial unfinished show the blocked toast
	/// and return.
	/// </summary>
	public void OnKingdomMapBtnPressed()
	{
		LinkerHub.Instance.DisposeHint(this.transform);
		List<BuildingController> farmList = CitadelSystem.inst.GetBuildingsByType("farm");
		bool unlock = false;
		if (farmList.Count < 2)
		{
			unlock = true;
		}
		if (farmList.Count == 2)
		{
			if (1 > farmList[0].mBuildingItem.mLevel || 1 > farmList[1].mBuildingItem.mLevel)
			{
				unlock = true;
			}
		}

		string tutorialStatus = NewTutorial.Instance.GetRecordPoint("Tutorial_quest");
		if(unlock && "finished" != tutorialStatus)
		{
			string note = ScriptLocalization.Get("toast_kingdom_map_blocked", false);
			UIManager.inst.toast.Show(note, null, 4.0f, true);
			return;
		}

		// The world-map hooks are invoked from CoverCloud's callback rather than directly.
		UIManager.inst.cloud.CoverCloud(delegate {
			if(onWorldMapBtnPressed != null)
			{
				onWorldMapBtnPressed.Invoke();
			}	
		});
	}

	private void InitKingdom()
	{
  
    }

    public void UpdateKingdomCoordinate(Coordinate location)
	{
		CurrentX.text = location.X.ToString();
		CurrentY.text = location.Y.ToString();

		TryShowKingdomTransitionToast(location);
	}

	/// <summary>
	/// Trace: the first valid kingdom 5 is stored silently. Moving to 7 stores 7, shows "Kingdom 7"
	/// and records 7 as last toasted. Moving back to 5 toasts again. Repeated coordinates in the
	/// same kingdom do nothing, and a K of 0 is treated like the unset state.
	/// </summary>
	private void TryShowKingdomTransitionToast(Coordinate location)
	{
		// Ignore invalid kingdoms
		if (location.K == -1)
			return;

		var newKingdom = location.K;
		if (m_CurrentKingdom == 0)
		{
			m_CurrentKingdom = newKingdom;
		}
		else if (m_CurrentKingdom != newKingdom)
		{
			m_CurrentKingdom = newKingdom;
			if (m_LastKingdomToast != newKingdom)
			{
				string kingdomName = "???";
				if (ConfigManager.inst.DB_KingdomDefinitions.Contains(newKingdom.ToString()))
				{
					kingdomName = ConfigManager.inst.DB_KingdomDefinitions[newKingdom.ToString()].Name;
				}
				// The toast text is the fixed format "Kingdom {n}" with the kingdom number.
				UIManager.inst.toast.Show(string.Format("Kingdom {0}",newKingdom), null, 4f, true);
				m_LastKingdomToast = newKingdom;
			}
		}

	}

	public void OnMarchesBtnPressed()
	{

		if (onMarchesBtnPressed != null)
		{

			onMarchesBtnPressed.Invoke();
		}
	}

	/// <summary>
	/// The hook runs first, then the bookmark popup always opens, whether or not a hook is set.
	/// </summary>
	public void OnBookmarkBtnPressed()
	{
		if (onBookmarkBtnPressed != null)
		{
			onBookmarkBtnPressed.Invoke();
		}

		UIManager.inst.OpenPopup("Bookmark/BookmarkPopup", null);
	}

	public void OnQuickSearchBtnPressed()
	{
		if (onQuickSearchBtnPressed != null)
		{
			onQuickSearchBtnPressed.Invoke();
		}

		UIManager.inst.OpenPopup("QuickSearchPopup", null);
	}

	/// <summary>
	/// The coordinate search dialog opens even when no hook is set.
	/// </summary>
	public void OnSearchBtnPressed()
	{
		if (onSearchBtnPressed != null)
		{
			onSearchBtnPressed.Invoke();
		}

		UIManager.inst.OpenDlg("popupSearchCoordinates", null, true, true, true);
	}

	public void OnWorldSearchBtnPressed()
	{
		if (onWorldSearchBtnPressed != null)
		{
			onWorldSearchBtnPressed.Invoke();
		}
	}

	public void OnEventsBtnPressed()
	{
		if (onEventsBtnPressed != null)
		{
			onEventsBtnPressed.Invoke();
		}
	}

	/// <summary>
	/// Plays the request sound and opens the help list with showBack false, after any hook.
	/// </summary>
	public void OnHelpBtnPressed()
	{
		if (onHelpBtnPressed != null)
		{
			onHelpBtnPressed.Invoke();
		}
		AudioManager.Instance.StopAndPlaySound("sfx_alliance_help_request");

		AllianceHelpRequestDlg.Parameter p = new AllianceHelpRequestDlg.Parameter();
		p.showBack = false;
		UIManager.inst.OpenDlg("Alliance/AllianceHelpRequestsDlg", p, true, true, true);
	}

	public void OnCityViewBtnPressed()
	{

		if (onCityViewBtnPressed != null)
		{
			onCityViewBtnPressed.Invoke();
		}
	}

	/// <summary>
	/// With an alliance, member info is requested first and the mini-map is shown in the reply
	/// callback, whatever ret is. Without one, the mini-map is shown at once. The
	/// onWorldViewBtnPressed hook is not invoked here.
	/// </summary>
	public void OnWorldViewBtnPressed()
	{
		if(PlayerData.inst.allianceId > 0)
		{
			Hashtable postData = new Hashtable();
			postData["alliance_id"] = PlayerData.inst.allianceId;
			MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, delegate(bool ret, object orgData) {
				MiniMapSystem.Init();
				MiniMapSystem.Instance.Show();
			}, true);
		}
		else
		{
			MiniMapSystem.Init();
			MiniMapSystem.Instance.Show();

		}

	}

	public void OnKingdomViewBtnPressed()
	{

		if (onKingdomViewBtnPressed != null)
		{
			onKingdomViewBtnPressed.Invoke();
		}
	}

	public void OnWatchtowerBtnPressed()
	{
		// Opening the dialog also stops the button's attention effect.
		UIManager.inst.OpenDlg("Watchtower/WatchtowerMarchesDialog", null, true, true, true);
		WatchtowerBtn.StopVfx();
	}

	/// <summary>
	/// Any effect already in the slot is stopped first. With a null parent, the slot is left empty
	/// (-1) rather than keeping the old effect.
	/// </summary>
	private void PlayEffect(VisualEffect slot, Transform parent)
	{
		StopCurrentEffect(slot);

		if (parent != null)
		{
			m_VFXHandles[(int)slot] = VfxManager.Instance.CreateAndPlay(m_VFXPaths[(int)slot], parent);
		}
	}

	private void StopCurrentEffect(VisualEffect effect)
	{
		if (m_VFXHandles[(int)effect] != -1)
		{
			VfxManager.Instance.Delete(m_VFXHandles[(int)effect]);
			m_VFXHandles[(int)effect] = -1;
		}
	}

	/// <summary>
	/// The top display is filled from the current user row before the update handler is attached,
	/// so it shows values without waiting for the first change. The resource bars are then filled
	/// once from the city data, the mini dialogs are initialised, and the watchtower button starts
	/// hidden.
	/// </summary>
	private void InitPublic()
	{		
		//Update whole display of HUD Top
		OnPlayerStatChanged(PlayerData.inst.uid);
		DBManager.inst.DB_User.onDataUpdate += OnPlayerStatChanged;

		GameEngine.Instance.events.onHeroStatChanged += OnHeroStatChanged;

		DBManager.inst.DB_City.onDataChanged += OnCityStatChanged;

		GameEngine.Instance.events.onResearchStateChanged += OnResearchStateChanged;

		onEventsBtnPressed += ActivityManager.Intance.ShowTimeLimitActivity;
	    
		// A named handler is used so that OnFinalize can remove it with -=.
		GameEngine.Instance.events.onPlayerStatChanged += OnPlayerPowerChanged;

		//Update Stronghold resource
		CityManager cm = CityManager.inst;

		if (cm != null)
		{
			// Bind OnResourcesUpdated to the callback
			cm.onResourcesUpdated += OnResourcesUpdated;
		}

	    CityData city = PlayerData.inst.playerCityData;

	    // Gold is passed, but OnResourcesUpdated ignores it; the gold label comes from
	    // OnPlayerStatChanged.
	    OnResourcesUpdated(
		city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD),
		city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD),
		city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER),
		city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE),
		PlayerData.inst.userData.currency.gold
		);        
		SetResourceLevel();
        
		chatMiniDlg.Init();
		talentMiniDlg.Init();
		mGroupQuestBtn.Init();

        // The watchtower handlers refresh this button later, and OnMarchRemoved and OnMarchUpdate
        // hide it again when nothing is alive.
        WatchtowerBtn.gameObject.SetActive(false);
    }
	/// <summary>
	/// Only Power changes react. A gain plays the collect animation with the delta cast to int, a
	/// loss plays the lowering effect under heroMiniDlg.effectroot, and a zero delta does nothing.
	/// </summary>
	private void OnPlayerPowerChanged(Events.PlayerStatChangedArgs obj)
	{
		Events.PlayerStatChangedArgs args = (Events.PlayerStatChangedArgs)(obj);
		if (args.Stat == Events.PlayerStat.Power)
		{

			if (args.Delta > 0)
			{
				RewardsCollectionAnimator.Instance.CollectPower((int)args.Delta, false);
			}
			else if (args.Delta < 0)
			{
				VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_Power_lower", heroMiniDlg.effectroot);
			}
		}
	}
	public void SetGold(long gold)
	{
		this.mGoldValue.text = Utils.FormatThousands(gold.ToString());
		this.mPlayerResourceData.mGold = gold;
	}
	/// <summary>
	/// Unlock levels default to 1, 1, 10 and 15 for food, wood, ore and silver, and config rows
	/// override them. The highest unlocked resource is checked first and sets the container's x to
	/// -800, -400, 0 or 400. For example, stronghold level 12 with the defaults gives -400. Below
	/// the food level, the position is left unchanged.
	/// </summary>
	public void SetResourceLevel()
	{
		int unlockFoodLevel =1;
		int unlockWoodLevel =1;
		int unlockOreLevel =10;
		int unlockSilverLevel =15;
		GameConfigInfo data = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
		if(data != null )
		{
			unlockFoodLevel = data.ValueInt;
		}
		data = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
		if(data != null )
		{
			unlockWoodLevel = data.ValueInt;
		}
		data = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
		if(data != null )
		{
			unlockOreLevel = data.ValueInt;
		}
		data = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
		if(data != null )
			{
			unlockSilverLevel = data.ValueInt;
		}
		Vector3 pos = resourceContainer.transform.localPosition;
		if(PlayerData.inst.CityData.mStronghold.mLevel>=unlockSilverLevel)
		{
			pos.x = -800;
			resourceContainer.transform.localPosition = pos;
		}
		else if(PlayerData.inst.CityData.mStronghold.mLevel>=unlockOreLevel)
		{
			pos.x = -400;
			resourceContainer.transform.localPosition = pos;
		}
		else if(PlayerData.inst.CityData.mStronghold.mLevel>=unlockWoodLevel)
		{
			pos.x = 0;
			resourceContainer.transform.localPosition = pos;
		}
		else if(PlayerData.inst.CityData.mStronghold.mLevel>=unlockFoodLevel)
		{
			pos.x = 400;
			resourceContainer.transform.localPosition = pos;
		}

	}
	/// <summary>
	/// The bar and mPlayerResourceData receive the same current and maximum values; SetFood,
	/// SetWood and SetOre below work the same way.
	/// </summary>
	public void SetSilver(long silver, long maxSilver)
	{
		this.mSilver.SetLevels(silver, maxSilver);
		this.mPlayerResourceData.mSilver = silver;
		this.mPlayerResourceData.mSilverLimit = maxSilver;
	}

	public void SetFood(long food, long maxFood)
	{
		this.mFood.SetLevels(food, maxFood);
		this.mPlayerResourceData.mFood = food;
		this.mPlayerResourceData.mFoodLimit = maxFood;
	}

	public void SetWood(long wood, long maxWood)
	{
		this.mWood.SetLevels(wood, maxWood);
		this.mPlayerResourceData.mWood = wood;
		this.mPlayerResourceData.mWoodLimit = maxWood;
	}

	public void SetOre(long ore, long maxOre)
	{
		this.mOre.SetLevels(ore, maxOre);
		this.mPlayerResourceData.mOre = ore;
		this.mPlayerResourceData.mOreLimit = maxOre;
	}

	/// <summary>
	/// A zero count hides the badge, and any other value, including a negative one, is shown as
	/// written.
	/// </summary>
	public void SetAllianceBadgeCount(int count)
	{
		if (count == 0)
		{
			this.mAllianceBadge.SetActive(false);
		}
		else
		{
			this.mAllianceBadge.SetActive(true);
			this.mAllianceBadgeCount.text = count.ToString();
		}
	}

	public void SetItemsBadgeCount(int count)
	{
		if (count == 0)
		{
			this.mItemsBadge.SetActive(false);
		}
		else
		{
			this.mItemsBadge.SetActive(true);
			this.mItemsBadgeCount.text = count.ToString();
		}
	}

	public void SetMailBadgeCount(int count)
	{
		if (count == 0)
		{
			this.mMailBadge.SetActive(false);
		}
		else
		{
			this.mMailBadge.SetActive(true);
			// Counts from 100 upward show "99+", so 99 shows "99" and 100 shows "99+".
			this.mMailBadgeCount.text = count < 100 ? count.ToString() : "99+";
		}
	}

	/// <summary>
	/// Hides both the public HUD and the timer HUD through UIManager; UnlockButtons shows both
	/// again.
	/// </summary>
	public void LockButtons()
	{

		UIManager.inst.HidePublicHud();
		UIManager.inst.HideTimerHud();
	}

	public void UnlockButtons()
	{
		UIManager.inst.ShowPublicHud();
		UIManager.inst.ShowTimerHud();
	}

	/// <summary>
	/// With the engine unavailable or shutting down, nothing is done.
	/// </summary>
	public void SwitchToPart(GAME_LOCATION nextLocation)
	{
	    if(!GameEngine.IsAvailable || GameEngine.IsShuttingDown)
	    {
	        return;
	    }
		UIManager.inst.ShowPublicHud();
		// These four visibilities follow the current GameMode, not nextLocation. The hero mini
		// dialog and the power and VIP block hide in WorldMode, the coordinates show only in
		// PVPMode, and the city button shows in PVPMode or WorldMode.
		heroMiniDlg.gameObject.SetActive(!(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.WorldMode));
		PowerVIPUI.SetActive(!(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.WorldMode));
		CoordinatesUI.SetActive(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode);
		CityBtn.gameObject.SetActive(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode || GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.WorldMode);


		if (nextLocation == GAME_LOCATION.CITY)
		{
			partKingdom.SetActive(false);
			partPublic.SetActive(true);
			partCity.SetActive(true);
			partMiniMap.SetActive(false);
			UIManager.inst.timerHUD.Display = false;
		}
		else if (nextLocation == GAME_LOCATION.KINGDOM)
		{
			this.KingdomSpin.SetActive(false);
			partCity.SetActive(false);
			partPublic.SetActive(true);
			partKingdom.SetActive(true);
			partMiniMap.SetActive(false);
			UIManager.inst.timerHUD.Display = true;
		}
		else if (nextLocation == GAME_LOCATION.WORLD)
		{
			partCity.SetActive(false);
			partPublic.SetActive(true);
			partKingdom.SetActive(true);
			partMiniMap.SetActive(false);
			UIManager.inst.timerHUD.Display = false;
		}
		else if (nextLocation == GAME_LOCATION.LOADING)
		{
		}
		else if (nextLocation == GAME_LOCATION.MINI_MAP)
		{
			partCity.SetActive(false);
			partPublic.SetActive(false);
			partKingdom.SetActive(false);
			partMiniMap.SetActive(true);
			// All four toggles are reapplied so the mini-map layers and legend match the current
			// toggle states each time the mini-map opens.
			this.MonsterToggleChanged();
			this.ResourceToggleChanged();
			this.AllianceToggleChanged();
			this.MiniWonderToggleChanged();
			KingdomName.text =string.Format(Utils.XLAT("kingdom_map_kingdom_name"), PVPSystem.inst.Map.CurrentKXY.K);
			UIManager.inst.timerHUD.Display = false;
		}

		WatchtowerBtn.StopVfx();
	}

	/// <summary>
	/// Each toggle method reads its UIToggle and shows or hides the matching mini-map layer;
	/// AllianceToggleChanged also shows or hides the legend.
	/// </summary>
	public void MonsterToggleChanged()
	{
		if(MonsterToggle.value)
		{
			MiniMapSystem.Instance.GetMiniMapController().ShowMonsters();
		}
		else
		{
			MiniMapSystem.Instance.GetMiniMapController().HideMonsters();
		}
	}
	public void ResourceToggleChanged()
	{
		if(ResourceToggle.value)
		{
			MiniMapSystem.Instance.GetMiniMapController().ShowResources();
		}
		else
		{
			MiniMapSystem.Instance.GetMiniMapController().HideResources();
		}
	}
	public void MiniWonderToggleChanged()
	{
		if(MiniWonderToggle.value)
		{
			MiniMapSystem.Instance.GetMiniMapController().ShowWonders();
		}
		else
		{
			MiniMapSystem.Instance.GetMiniMapController().HideWonders();
		}
	}
	public void AllianceToggleChanged()
	{
		if(AllianceToggle.value)
		{
			MiniMapSystem.Instance.GetMiniMapController().ShowAlliance();
			MiniMapLegend.SetActive(true);
		}
		else
		{
			MiniMapSystem.Instance.GetMiniMapController().HideAlliance();
			MiniMapLegend.SetActive(false);
		}
	}
	public void KingdomButtonClicked()
	{
			MiniMapSystem.Instance.Hide();
	}
	public void WorldButtonClicked()
	{
		if(onWorldViewBtnPressed != null)
		{
			onWorldViewBtnPressed.Invoke();
		}
	}
	

	#endregion Initializers

	#region Event Handling

	/// <summary>
	/// Other users' updates are ignored. The (int) casts wrap gold, VIP points and power that fall
	/// outside int range. VIP level comes from the VIP points through the VIP level table.
	/// </summary>
	private void OnPlayerStatChanged(long uid)
	{
		if (uid == PlayerData.inst.uid)
		{
			UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
			SetGold((int)user.currency.gold);
			VIP_Level_Info vipInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)user.vipPoint);
			SetVIPLevel(vipInfo.Level);
			SetCityPower((int)user.power);
			SetResourceLevel();
		}
	}

	/// <summary>
	/// Only the player's own city reruns the resource layout, since the stronghold level decides
	/// it.
	/// </summary>
	private void OnCityStatChanged(long cityId)
	{
		if (cityId == PlayerData.inst.cityId)
		{
			SetResourceLevel();
		}
	}

	/// <summary>
	/// Only experience gains animate; losses and other stats are ignored.
	/// </summary>
	private void OnHeroStatChanged(Events.HeroStatChangedArgs ev)
	{
		if (ev.Stat == Events.HeroStat.Experience)
		{
			if (ev.Delta > 0)
			{
				RewardsCollectionAnimator.Instance.CollectXP((int) ev.Delta, false);
			}
		}
	}

	/// <summary>
	/// Each bar is set with a maximum of 0, and gold is not used here.
	/// </summary>
	private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
	{
		SetFood(food, 0);
		SetWood(wood, 0);
		SetSilver(silver, 0);
		SetOre(ore, 0);
	}

	public void OnQuestsBtnPressed()
	{
		LinkerHub.Instance.DisposeHint(this.transform);
		// Scrolling is locked before the quest dialog opens.
		GameDataManager.inst.LockScrolling();
		UIManager.inst.OpenDlg("QuestDlg", null, true, true, true);
	}

	public void OnItemsBtnPressed()
	{
		LinkerHub.Instance.DisposeHint(this.transform);
		UIManager.inst.OpenDlg("ItemStore/ItemStoreDlg", null, true, true, true);
	}

	public void OnBlacksmithBtnPressed()
	{
	    if (onBlacksmithBtnPressed != null)
	    {        
	        onBlacksmithBtnPressed.Invoke();        
	    }
			
	}
	public void OnTalentBtnPressed()
	{
		this.talentMiniDlg.Show();
	}
	public void OnGamblingBtnPressed()
	{
	    if (onGamblingBtnPressed != null)
	    {
	        onGamblingBtnPressed.Invoke();
	    }			
	}

	public void OnMailBtnPressed()
	{
		UIManager.inst.OpenDlg("Mail/MailMainDlg", null, true, true, true);
	}

	public void OnAllianceBtnPressed()
	{		
		LinkerHub.Instance.DisposeHint(this.transform);
		// An alliance id above zero opens the alliance dialog; otherwise the join dialog opens.
		if (PlayerData.inst.allianceId > 0)
		{
			UIManager.inst.OpenDlg("Alliance/AllianceDlg", null, true, true, true);
		}
		else
		{
			UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", (UI.UIControler.UIParameter)null, true, true, true);
		}

	}

	public void OnInfoBtnPressed()
	{
		if (onInfoBtnPressed != null)
		{
			onInfoBtnPressed.Invoke();
		}
	}

	public void OnTrainBtnPressed()
	{
		if (onTrainBtnPressed != null)
		{
			onTrainBtnPressed.Invoke();
		}
	}
	public void OnBarracksResearchBtnPressed()
	{
		if (onBarracksResearchBtnPressed != null)
		{
			onBarracksResearchBtnPressed.Invoke();
		}
	}
	public void OnUpgradeBtnPressed()
	{
		if (onUpgradeBtnPressed != null)
		{
			onUpgradeBtnPressed.Invoke();
		}
	}

	public void OnHospitalBtnPressed()
	{
		if (onHospitalBtnPressed != null)
		{
			onHospitalBtnPressed.Invoke();
		}
	}

	public void OnResearchBtnPressed()
	{
		if (onResearchBtnPressed != null)
		{
			onResearchBtnPressed.Invoke();
		}
	}

	public void OnRallyBtnPressed()
	{
		if (onRallyBtnPressed != null)
		{
			onRallyBtnPressed.Invoke();
		}
	}

	public void OnReinforceBtnPressed()
	{
		if (onReinforceBtnPressed != null)
		{
			onReinforceBtnPressed.Invoke();
		}
	}

	public void OnTradeBtnPressed()
	{
		if (onTradeBtnPressed != null)
		{
			onTradeBtnPressed.Invoke();
		}
	}

	public void OnCollectTroopsBtnPressed()
	{

	}

	/// <summary>
	/// These four publish onCityHUDResourceClicked, a different event from the onResourceClicked
	/// that OnResourceClicked listens to.
	/// </summary>
	public void OnSilverResourceClicked()
	{
		GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
	}

	public void OnFoodResourceClicked()
	{
		GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.FOOD);
	}

	public void OnWoodResourceClicked()
	{
		GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.WOOD);
	}

	public void OnOreResourceClicked()
	{
		GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.ORE);
	}

	public void OnRunesClicked()
	{
		Utils.ShowIAPStore();
	}

	public void OnGroupQuestClicked()
	{
		UIManager.inst.OpenPopup("GroupQuest/GroupQuestPopup", null);
	}
	#endregion Event Handling

	/// <summary>
	/// Maps the resource to the dialog's tab: food 0, wood 1, ore 2, silver 3. Other types leave
	/// selectedIndex at its default.
	/// </summary>
	private void OnResourceClicked(CityManager.ResourceTypes types)
	{
		UserOrBuyResourceItemsDlg.Parameter param = new UserOrBuyResourceItemsDlg.Parameter();
		switch (types)
		{
		case CityManager.ResourceTypes.FOOD:
				param.selectedIndex = 0;
				break;
		case CityManager.ResourceTypes.WOOD:
				param.selectedIndex = 1;
				break;
		case CityManager.ResourceTypes.ORE:
				param.selectedIndex = 2;
				break;
		case CityManager.ResourceTypes.SILVER:
				param.selectedIndex = 3;
				break;
		}
		UIManager.inst.OpenDlg("ItemStore/GetMoreResDlg", param, true, true, true);
	}

	private void OnItemClicked(ShopStaticInfo shopInfo, double amount, double needed)
	{
		// Only shopInfo and needed are passed on; amount is dropped.
		UIManager.inst.OpenDlg("ItemStore/MoreItemDialog", new GetMoreItemDialog.Parameter() { shopInfo = shopInfo, needed = needed }, true, true, true);
	}

	private void OnResearchStateChanged(Events.ResearchStateChangedEventArgs args)
	{
		if (args.State == TechLevel.ResearchState.Completed)
		{
			// The toast uses the fixed format "{0} researched" with the tech's name.
			UIManager.inst.toast.Show(string.Format("{0} researched", ResearchManager.inst.TechLevels[args.InternalID].Tech.Name), null, 4.0f);
		}
	}

	/// <summary>
	/// Only two job types react. VIP expiry queues the VIP lost popup unless a tutorial is running,
	/// and a healing job shows the heal toast. Other types, missing keys and non-numeric values are
	/// ignored.
	/// </summary>
	private void OnJobCompleted(object result)
	{
		Hashtable data = result as Hashtable;
		int eventType = 0;
		if (data != null)
		{
			if(data.ContainsKey("event_type") && int.TryParse(data["event_type"].ToString(), out eventType))
			{
				if(eventType == (int)JobEvent.JOB_VIP_REMOVE_TIME)
				{
					if(!TutorialManager.Instance.IsRunning)
					{
						UIManager.inst.priorityPopupQueue.OpenPopup("VIP/VIPLosePopup", null, (int)PriorityPopupQueue.PriorityPopupType.base_ui);
					}					
				}
				else if(eventType == (int)JobEvent.JOB_HEALING_TROOPS)
				{
					UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
				}
			}
		}
	}

	/// <summary>
	/// The popup opens only when both ids are present and both config rows exist. ShowBindPop is
	/// called before the success popup is queued.
	/// </summary>
	private void OnPaymentSuccess(object result)
	{
		Hashtable data = result as Hashtable;
		if (data != null &&
		    data.ContainsKey("package_id") &&
		    data.ContainsKey("group_id"))
		{
			string packageId = data["package_id"].ToString();
			string groupId = data["group_id"].ToString();
			IAPPackageInfo package = ConfigManager.inst.DB_IAPPackage.Get(packageId);
			IAPPackageGroupInfo group = ConfigManager.inst.DB_IAPPackageGroup.Get(groupId);
			if (package != null && group != null)
			{
				AccountManager.Instance.ShowBindPop();
				IAPBuySuccessPopup.Parameter p = new IAPBuySuccessPopup.Parameter();
				p.package = new IAPStorePackage()
				{
					package = package,
					group = group
				};
				UIManager.inst.OpenPopup("IAPBuySuccessPopup", p);
			}
		}
	}

	#region Delegation stuffs

	/// <summary>
	/// Covers onQuestBtnPressed and the middle-button hooks, including InitCity's world-map
	/// binding. The world-view group and the InitPublic handler on onEventsBtnPressed are left in
	/// place.
	/// </summary>
	public void ClearOldDelegates()
	{
		onQuestBtnPressed = null;
		onBuildPressed = null;
		onWorldMapBtnPressed = null;
		onInfoBtnPressed = null;
		onTrainBtnPressed = null;
		onBarracksResearchBtnPressed = null;
		onUpgradeBtnPressed = null;
		onBlacksmithBtnPressed = null;
		onGamblingBtnPressed = null;
		onResearchBtnPressed = null;
		onHospitalBtnPressed = null;
		onRallyBtnPressed = null;
		onReinforceBtnPressed = null;
		onTradeBtnPressed = null;
	}

	#endregion Delegation stuffs

	/// <summary>
	/// Serializable so Unity saves mCityButtons with the HUD and these roots can be assigned in the
	/// inspector.
	/// </summary>
	[System.Serializable]
	public class CityButtons
	{
		public GameObject mActionButtons;
		public GameObject mDefaultRoot;
		public GameObject mForgeRoot;
		public GameObject mPVERoot;
		public GameObject mResearchRoot;
		public GameObject mTrainTroopsRoot;
		public GameObject mHospitalRoot;
		public GameObject mRallyRoot;
		public GameObject mReinforceRoot;
		public GameObject mTradeRoot;
		public GameObject mHeroTowerRoot;
		public GameObject mBottomBtns1;
		public GameObject mBottomBtns2;
		public GameObject mWatchtowerRoot;
		public GameObject mBurningButton;
}
}
