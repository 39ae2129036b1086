/*
 * Central store for the local player, reached through inst, which returns the engine's PlayerData.
 * Init runs once and creates the host player and the managers. InitData must follow it, since it
 * fills the host player from the first-load table and then loads cities, chat, friends, quests,
 * mail, activities and the dragon. Several DB records are fetched lazily by uid or city id and
 * then cached.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
public class PlayerData
{
    #region Constant Variable
	
	public const int InvalidInventorySlot = -1;
	public const int InvalidItemID = -1;
    public const float LoadingGap = 0.05f;
    #endregion
	
	private bool _isInited = false;
	public HostPlayer hostPlayer;
	
	CityManager _cityData;
	ContactData _contacts;
	FriendStatuesManager _onlineFriendsManager;
	MailController _mailData;
	QuestManager _questManager;
	Properties _properties;
	AllianceTechManager _allianceTechManager;
	AllianceWarManager _allianceWarManager;
	DragonController _dragonController;
	public int npcStoreUpdateTime = 0;

	DB.UserData m_UserData;
	DB.DragonData m_DragonData;
	DB.HeroData _heroData;
	DB.CityData m_CityData;
	Dictionary<int, HeroData> _heros = new Dictionary<int, HeroData>();

	Stats _stats = new Stats();
	

    #region Construction
    public PlayerData()
    {
    }
	
    #endregion
	
    //-------------------------------------------------------
	private static PlayerData _inst = null;
	public static PlayerData inst {
		get {
			// inst reads the engine's object, while the static _inst field used by GetFaction is
			// set only by Init.
			return GameEngine.Instance.PlayerData;
		}
	}
	
	public long uid {
		get {
			if(hostPlayer != null){
				return hostPlayer.uid;
			}
			return -1;
		}
	}

	public int cityId {
		get {
			if(_cityData != null){
				return _cityData.GetCityID();
			}
			return 0;
		}
	}
	
	public DB.UserData userData{
		get{
			// A null lookup is retried on the next access, but once a record is found it stays
			// cached for this object's life, whatever uid is set later.
			if(m_UserData == null){
				m_UserData = DBManager.inst.DB_User.Get(hostPlayer.uid);
			}
			return m_UserData;
		}
	}

	public DB.DragonData dragonData {
		get{
			if( m_DragonData == null ){
				m_DragonData = DBManager.inst.DB_Dragon.Get(hostPlayer.uid);
			}
			return m_DragonData;
		}
	}

	//--Hero数据
	public DB.HeroData heroData{
		get{
			if(_heroData == null){
				// This uses the uid property, which yields -1 instead of failing when there is no
				// host player, unlike userData and dragonData.
				_heroData = DBManager.inst.DB_hero.Get(uid);
			}
			return _heroData;
		}
	}

	public long allianceId {
		get { 
			if(userData != null){
				return userData.allianceId;
			}
			return 0;
		}
		// The setter is ignored while no user record is available.
		set { 
			if(userData != null){
				userData.allianceId = value; 
			}
		}
	}

	public DB.AllianceData allianceData {
		get { 
			// This is not cached: each read looks the alliance up again, so it follows allianceId
			// changes.
			return DBManager.inst.DB_Alliance.Get(allianceId);
		}
	}
	
	public DB.CityData playerCityData{
		get{
			if(m_CityData == null){
				// The record is cached for the city id at first access; cityId is 0 while no
				// CityManager exists.
				m_CityData = DBManager.inst.DB_City.Get(cityId);
			}
			return m_CityData;
		}
	}
	
	public Properties Properties {
		get { return _properties; }
	}
	
	public CityManager CityData {
		get { return _cityData; }
	}
	
	public ContactData contacts {
		get { return _contacts;}
	}
	
	public FriendStatuesManager onlineFriendsManager {
		get { return _onlineFriendsManager;}
	}

	public MailController mail {
		get { return _mailData; }
	}
	
	public QuestManager QuestManager {
		get { return _questManager; }
	}
	
	public Stats Stats {
		get { return _stats; }
	}

	public HeroData CurrentHero {
		get { return null; }
	}
	
	public AllianceTechManager allianceTechManager {
		get{ return _allianceTechManager;}
	}

	public AllianceWarManager allianceWarManager {
		get{ return _allianceWarManager;}
	}

	public DragonController dragonController {
		get{ return _dragonController;}
	}

	//==Method
	public void Init(){
		if(!_isInited){
			// _isInited makes repeated calls do nothing, so the managers and hostPlayer are
			// created only once.
			_inst = this;

			_properties = new Properties(0);
			hostPlayer = new HostPlayer();
			_cityData = new CityManager();
			_cityData.Init();
			_contacts = new ContactData();
			_onlineFriendsManager = new FriendStatuesManager();
			_mailData = new MailController(new MailAPI());
			_questManager = new QuestManager();
			_allianceTechManager = new AllianceTechManager();
			_allianceWarManager = new AllianceWarManager();
			_dragonController = new DragonController(new DragonAPI());
			_isInited = true;
		}
	}

	public void InitData(System.Collections.Hashtable jsonHt){
		hostPlayer.Init(jsonHt["user"]);
		// "consecutive_login_days" must be present and numeric, or this throws; "open_gambit"
		// below is optional.
		hostPlayer.ConsecutiveLoginDays = int.Parse(jsonHt["consecutive_login_days"].ToString());
		if(jsonHt.ContainsKey("open_gambit"))
			OpeningCinematicManager.Instance.Resolution = (OpeningCinematicManager.ResolutionType)( int.Parse(jsonHt["open_gambit"].ToString()) );
				
		// City ids are loaded before the city data that uses them.
		_cityData.LoadCityIDs(jsonHt["city_ids"]);
		_cityData.LoadCityData();

		if(GameEngine.Instance.ChatEnabled)
		{
			GameEngine.Instance.ChatManager.Init();
		}


		_onlineFriendsManager.Init(jsonHt["friends_online_status"]);
		_questManager.Init();
		mail.Init();
		ActivityManager.Intance.Init();
		_dragonController.Init();
	}

	public HeroData GetHeroData(int inHeroID)
	{
		HeroData player = null;
		// Created heroes are cached by id. A null from CreateHeroData is not cached, so the next
		// call tries again.
		if (!_heros.TryGetValue(inHeroID, out player))
		{
			player = HeroData.CreateHeroData(inHeroID);
			if (player == null)
				return null;
			_heros.Add(inHeroID, player);
		}
		return player;
	}

	public static Faction GetFaction(long playerID, long allianceID){
		if(playerID == PlayerData._inst.uid){
			return Faction.Self;
		}else if(allianceID == PlayerData._inst.allianceId && allianceID > 0){
			return Faction.Ally;
		}
		return Faction.Enemy;
	}
}
