/*
 * Owns one instance of each client-side data table and routes server payloads to them. Init builds
 * every table once. ReciveDatas splits a payload into its "set" and "del" parts and hands them to
 * UpdateDatas and RemoveDatas. Those two walk the payload's table names in several fixed passes
 * and call the matching table's update or remove method. Some table names go to singletons or
 * containers reached by type name instead of fields here. Dispose drops the table references and
 * lets the next Init build fresh ones.
 */
using System.Collections;

namespace DB{
    public class DBManager
    {
        /// <summary>
        /// This resolves through GameEngine.Instance rather than a static field, so it returns null
        /// while no engine exists; callers must check before use.
        /// </summary>
        public static DBManager inst
        {
            get
            {
                if (GameEngine.Instance != null)
                    return GameEngine.Instance.DBManager;
                return null;
            }
        }
        /// <summary>
        /// Each table field stays null until Init assigns it, so every update or removal path below
        /// needs Init to have run first.
        /// </summary>
        public UserDB DB_User;
        public AllianceDB DB_Alliance;
        public CityDB DB_City;
        public MarchDB DB_March;
        public RallyDB DB_Rally;
        public CityMapDB DB_CityMap;
        public ConsumableItemsDB DB_Item;
        public InventoryDB DB_Inventory;
        public BookmarkDB DB_Bookmark;
        public StatsDB DB_Stats;
        public AllianceInfoStatsDB DB_AllianceStats;
        public ResearchDB DB_Research;
        public ContactsDB DB_Contacts;
        public WorldMapDB DB_WorldMap;
        public ChatRoomDB DB_room;
        public AllianceGiftDB DB_AllianceGift;
        public UserAllianceGiftDB DB_UserAllianceGift;
        public BenefitLocalDB DB_Local_Benefit;
        public TimerQuestLocalDB DB_Local_TimerQuest;
        public NpcStoreLocalDB DB_Local_NpcStore;
        public HeroDB DB_hero;
        public AllianceInvitedApplyDB DB_AllianceInviteApply;
        public AllianceTechDB DB_AllianceTech;
        public LegendDB DB_Legend;
        public TalentDB DB_Talent;
        public QuestDB DB_Quest;
        public UserProfileDB DB_UserProfileDB;
        public TimerChestLocalDB DB_Local_TimerChest;
        public AllianceStoreDB DB_AllianceStore;
        public Test_Database tester;
        public DailyActiviesDB DB_DailyActives;
		public DragonDB DB_Dragon;
		public DragonSkillDB DB_DragonSkill;
        public ZoneBorderDB DB_ZoneBorder;
        public ActivityDB DB_Activity;
        public AllianceFortressDB DB_AllianceFortress;
        public MonthCardDB DB_MonthCard;

        /// <summary>
        /// These are the two top-level keys ReciveDatas reads from a server payload: rows to add or
        /// change, and rows to delete.
        /// </summary>
        public const string DATA_SET = "set";
        public const string DATA_DEL = "del";

        /// <summary>
        /// This flag makes repeated Init calls keep the existing tables. Dispose clears it, so the
        /// next Init builds new ones.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// Apart from building the tables, only DB_March and DB_Rally get their own Init call,
        /// right after construction. Assignment order does not matter here because no constructor
        /// call uses another table field.
        /// </summary>
        public void Init()
        {
            if (!_inited)
            {
                DB_User = new UserDB();
                DB_Alliance = new AllianceDB();
                DB_City = new CityDB();
                DB_CityMap = new CityMapDB();
                DB_March = new MarchDB();
                DB_Rally = new RallyDB();
                DB_Inventory = new InventoryDB();
                DB_Item = new ConsumableItemsDB();
                DB_Bookmark = new BookmarkDB();
                DB_Stats = new StatsDB();
                DB_AllianceStats = new AllianceInfoStatsDB();
                DB_Research = new ResearchDB();
                DB_Contacts = new ContactsDB();
                DB_AllianceGift = new AllianceGiftDB();
                DB_UserAllianceGift = new UserAllianceGiftDB();
                DB_WorldMap = new WorldMapDB();
                DB_room = new ChatRoomDB();
                DB_Local_Benefit = new BenefitLocalDB();
                DB_Local_TimerQuest = new TimerQuestLocalDB();
                DB_Local_NpcStore = new NpcStoreLocalDB();
                DB_hero = new HeroDB();
                DB_AllianceInviteApply = new AllianceInvitedApplyDB();
                DB_AllianceTech = new AllianceTechDB();
                DB_March.Init();
                DB_Rally.Init();
                DB_Legend = new LegendDB();
                DB_Talent = new TalentDB();
                DB_Quest = new QuestDB();
                DB_UserProfileDB = new UserProfileDB();
                DB_Local_TimerChest = new TimerChestLocalDB();
                DB_AllianceStore = new AllianceStoreDB();
                DB_DailyActives = new DailyActiviesDB();
				DB_Dragon = new DragonDB();
				DB_DragonSkill = new DragonSkillDB();
                DB_Activity = new ActivityDB();
                DB_AllianceFortress = new AllianceFortressDB();
                DB_ZoneBorder = new ZoneBorderDB();
                DB_MonthCard = new MonthCardDB();
                _inited = true;
            }
        }


        /// <summary>
        /// The whole payload goes to UpdateDatas as a set of updates. Unlike ReciveDatas, it does
        /// not look for set/del sections, so it expects table names at the payload's top level.
        /// </summary>
        public void LoadDatas(object orgData, long updateTime)
        {
            UpdateDatas(orgData, updateTime);
        }

        /**
        * Recieve data sent form Logic Server.
        * Update ALL the data list
        */
        public void ReciveDatas(object orgData, long updateTime)
		{
			// A null payload, or one that is not a Hashtable, is ignored with no error.
			if(orgData == null)
				return;

			Hashtable data = orgData as Hashtable;
			if (data == null)
				return;
			// Hashtable returns null for a missing key, so a payload with only "set" or only "del"
			// still works: the absent side reaches a method that returns on null. Deletes are
			// applied after this payload's updates.
			UpdateDatas (data[DATA_SET], updateTime);
			RemoveDatas (data[DATA_DEL], updateTime);

		}

		/// <summary>
		/// updateTime defaults to 0 when the caller has none. Each foreach casts keys to string, so
		/// a non-string key throws InvalidCastException, and names with no case are skipped.
		/// </summary>
		public void UpdateDatas(object orgData, long updateTime=0)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return;
			// user_info is read directly before any pass, so the user table is updated ahead of
			// every table in the loops below.
			if (data.ContainsKey ("user_info")) {
				DB_User.UpdateDatas (data ["user_info"], updateTime);
			}


			// The payload is walked four times. Hashtable enumeration order is unspecified, so
			// only the boundaries between passes fix the order: the alliance fortress first, then
			// most tables, then rallies, jobs and cities, then maps, members and containers. A
			// table whose update reads another table must go in a later pass than that table.
			foreach (string key in data.Keys)
			{
                switch (key)
                {
                    case DBDefine.ALLIANCE_FORTRESS_TABLE:
                        DB_AllianceFortress.UpdateDatas(data[key], updateTime);
                        break;
					default:
						break;
                }
            }
			foreach (string key in data.Keys)
			{
				switch (key)
				{
					case DBDefine.ALLIANCE_INFO_TABLE:
						DB_Alliance.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.MARCH_TABLE:
						DB_March.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.CONSUMABLE_TABLE:
						DB_Item.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.INVENTORY_TABLE:
						DB_Inventory.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.DAILY_QUEST_TABLE:
						DB_DailyActives.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.STAT_TABLE:
						DB_Stats.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_INFO_STATS_TABLE:
						DB_AllianceStats.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.RESEARCH_TABLE:
						DB_Research.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.CONTACTS_TABLE:
						DB_Contacts.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.QUEST_TABLE:
						DB_Quest.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.WORLD_MAP_TABLE:
						DB_WorldMap.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.CHAT_ROOM_TABLE:
						DB_room.UpdateDatas (data[key], updateTime);
						break;
					case DBDefine.BOOKMARK_TABLE:
						DB_Bookmark.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.USER_PROFILE_TABLE:
						DB_UserProfileDB.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.ALLIANCE_GIFT_TABLE:
						DB_AllianceGift.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.BENEFIT_USER_TABLE:
						// User and alliance benefits share one store, and the last argument tells
						// it which side the rows are for: false here, true for the alliance case
						// below.
						DB_Local_Benefit.UpdateDatas (data [key], updateTime, false);
						break;
					case DBDefine.BENEFIT_ALLIANCE_TABLE:
						DB_Local_Benefit.UpdateDatas (data [key], updateTime, true);
						break;
					case DBDefine.TIMER_QUEST_TABLE:
						DB_Local_TimerQuest.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.NPC_STORE_TABLE:
						DB_Local_NpcStore.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.USER_HERO_TABLE:
						DB_hero.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.ALLIANCE_INVITE_APPLY_TABLE:
						DB_AllianceInviteApply.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.ALLIANCE_TECH_TABLE:
						DB_AllianceTech.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.LEGEND_TABLE:
						DB_Legend.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.TALENT_TABLE:
						DB_Talent.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.ALLIANCE_STORE_TABLE:
						DB_AllianceStore.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.USER_DRAGON_TABLE:
						DB_Dragon.UpdateDatas (data [key], updateTime);
						break;
					case DBDefine.USER_DRAGON_SKILL_TABLE:
						DB_DragonSkill.UpdateDatas (data [key], updateTime);
						break;
                    case DBDefine.ZONE_BORDER_TABLE:
                        DB_ZoneBorder.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.USER_CARD_TABLE:
                        DB_MonthCard.UpdateDatas(data[key], updateTime);
                        break;
					default:
						break;
				}
			}
			foreach (string key in data.Keys)
			{
				switch (key)
				{
					case DBDefine.RALLY_TABLE:
						DB_Rally.UpdateDatas (data[key], updateTime);
						break;
					// JobManager.TABLE_NAME must be a compile-time constant to serve as a case
					// label. Job rows go to the JobManager singleton, not to a field of this
					// class.
					case JobManager.TABLE_NAME:
						JobManager.Instance.UpdateServerJobData (data [key], updateTime);
						break;
					// Both city table names feed the same CityDB, so a payload carrying both
					// updates it twice in this pass, in unspecified order.
					case DBDefine.USER_CITY_TABLE:
					case DBDefine.CITY_TABLE:
						DB_City.UpdateDatas (data [key], updateTime);
						break;
					default:
						break;
				}
			}
            foreach (string key in data.Keys)
            {
                switch (key)
                {
                    case DBDefine.KINGDOM_MAP_TABLE:
                        // Indexing by the constant reads the same entry as data[key] here. Kingdom
                        // map data is kept by PVPMapData, not by this class.
                        PVPMapData.Instance.SetKingdomMap(data[DBDefine.KINGDOM_MAP_TABLE]);
                        break;
                    case DBDefine.CITY_MAP_TABLE:
                        DB_CityMap.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.ROOM_MEMBER_TABLE:
                        DB_room.UpdateMembers(data[key], updateTime);
                        break;
                    case DBDefine.ALLIANCEMEMBERS_TABLE:
                        // These alliance containers are reached by type name and have no field in
                        // DBManager, so Init and Dispose do not touch them.
                        AllianceMembersContainer.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.ALLIANCE_DIPLOMACY:
                        AllianceDiplomacyContainer.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.ALLIANCE_TRADE:
						AllianceTradeContainer.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.ALLIANCE_HELP:
						AllianceHelpContainer.UpdateDatas(data[key], updateTime);
                        break;
                    case DBDefine.ALLIANCE_GIFT_USER_TABLE:
                        DB_UserAllianceGift.UpdateDatas(data[key], updateTime);
                        break;
					case DBDefine.USER_TIMER_CHEST_TABLE:
						DB_Local_TimerChest.UpdateDatas (data [key], updateTime);
						break;
                    default:
						break;
                }
            }
	
		}


		public void RemoveDatas(object orgData,long updateTime)
		{
			// Deletes run in three passes. First come maps, members, containers and the alliance
			// store, then server jobs, then the remaining tables, with users and cities in the
			// last pass. Tables with no case here, such as the NPC store, timer chests, zone
			// borders and daily actives, keep their rows when a delete payload names them.
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return;
			foreach (string key in data.Keys)
			{
				switch (key)
				{
                    case DBDefine.KINGDOM_MAP_TABLE:
                        PVPMapData.Instance.DeleteKingdomMap(data[DBDefine.KINGDOM_MAP_TABLE]);
                        break;
					case DBDefine.CITY_MAP_TABLE:
						DB_CityMap.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ROOM_MEMBER_TABLE:
						DB_room.RemoveMemebers(data[key], updateTime);
						break;
					case DBDefine.ALLIANCEMEMBERS_TABLE:
						AllianceMembersContainer.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_DIPLOMACY:
						AllianceDiplomacyContainer.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_TRADE:
						AllianceTradeContainer.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_HELP:
						AllianceHelpContainer.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_GIFT_USER_TABLE:
						DB_UserAllianceGift.RemoveDatas(data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_STORE_TABLE:
						DB_AllianceStore.RemoveDatas(data[key], updateTime);
						break;
				}

			}
			foreach (string key in data.Keys)
			{
				switch (key)
				{
					case JobManager.TABLE_NAME:
						// Unlike every other removal call here, job removal receives no
						// updateTime.
						JobManager.Instance.RemoveServerJobData (data [key]);
						break;
				}

			}

			foreach (string key in data.Keys)
			{
				switch (key)
				{
					// Both user table names lead to the same UserDB removal. There is no separate
					// user_info read before the passes as there is in UpdateDatas.
					case DBDefine.USER_TABLE:
					case DBDefine.USER_INFO_TABLE:
						DB_User.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.USER_CITY_TABLE:
					case DBDefine.CITY_TABLE:
						DB_City.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_INFO_TABLE:
						DB_Alliance.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.MARCH_TABLE:
						DB_March.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.RALLY_TABLE:
						DB_Rally.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.CONSUMABLE_TABLE:
						DB_Item.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.QUEST_TABLE:
						DB_Quest.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.INVENTORY_TABLE:
						DB_Inventory.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.STAT_TABLE:
						DB_Stats.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_INFO_STATS_TABLE:
						DB_AllianceStats.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.RESEARCH_TABLE:
						DB_Research.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.CONTACTS_TABLE:
						DB_Contacts.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.WORLD_MAP_TABLE:
						DB_WorldMap.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.CHAT_ROOM_TABLE:
						DB_room.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.BOOKMARK_TABLE:
						DB_Bookmark.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_GIFT_TABLE:
						DB_AllianceGift.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.BENEFIT_USER_TABLE:
					// Deletes for both benefit tables go to one call with no user/alliance flag,
					// unlike the two flagged update calls.
					case DBDefine.BENEFIT_ALLIANCE_TABLE:
						DB_Local_Benefit.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.TIMER_QUEST_TABLE:
						DB_Local_TimerQuest.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.USER_HERO_TABLE:
						DB_hero.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_INVITE_APPLY_TABLE:
						DB_AllianceInviteApply.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.ALLIANCE_TECH_TABLE:
						DB_AllianceTech.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.LEGEND_TABLE:
						DB_Legend.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.TALENT_TABLE:
						DB_Talent.RemoveDatas (data[key], updateTime);
						break;
					case DBDefine.USER_DRAGON_TABLE:
					DB_Dragon.RemoveDatas (data[key], updateTime);
					break;
                    case DBDefine.ALLIANCE_FORTRESS_TABLE:
                        DB_AllianceFortress.RemoveDatas(data[key], updateTime);
                        break;
					case DBDefine.USER_DRAGON_SKILL_TABLE:
						DB_DragonSkill.RemoveDatas(data[key], updateTime);
						break;
                    case DBDefine.USER_CARD_TABLE:
                        DB_MonthCard.RemoveDatas(data[key], updateTime);
                        break;
					default:
						break;
				}
			}
		}


        /// <summary>
        /// This nulls most table references and resets _inited so the next Init rebuilds them all.
        /// DB_Legend, DB_Quest, DB_UserProfileDB, DB_AllianceStore, DB_DailyActives, DB_Dragon,
        /// DB_DragonSkill and DB_AllianceStats are not nulled and keep their objects until Init
        /// replaces them. Any update, removal or ClearAllianceData call between Dispose and Init
        /// meets null fields for the others.
        /// </summary>
        public void Dispose()
        {
            DB_User = null;
            DB_Alliance = null;
            DB_City = null;
            DB_CityMap = null;
            DB_March = null;
            DB_Rally = null;
            DB_Inventory = null;
            DB_Item = null;
            DB_Bookmark = null;
            DB_Stats = null;
            DB_Research = null;
            DB_Contacts = null;
            DB_AllianceGift = null;
            DB_UserAllianceGift = null;
            DB_WorldMap = null;
            DB_room = null;
            DB_Local_Benefit = null;
            DB_Local_TimerQuest = null;
            DB_Local_NpcStore = null;
            DB_hero = null;
            DB_AllianceInviteApply = null;
            DB_AllianceTech = null;
            DB_Talent = null;
            DB_Local_TimerChest = null;
            _inited = false;
            DB_Activity = null;
            DB_AllianceFortress = null;
            DB_ZoneBorder = null;
            DB_MonthCard = null;
        }

		public void ClearAllianceData()
		{
			// This touches only the alliance tech table and calls ClearAllianceData on the benefit
			// store; other alliance tables keep their rows. Init must have run, or these fields
			// are null.
			DB_AllianceTech.Clear ();
			DB_Local_Benefit.ClearAllianceData ();
		}
    }
}
