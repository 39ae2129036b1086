namespace DB
{
	/// <summary>
	/// Keys of the tables in a server payload's "set" and "del" parts. Where a row class names its
	/// key in Params.KEY, the same string is used here.
	/// </summary>
	public class DBDefine
	{
		public const string USER_TABLE = "user";
		public const string USER_INFO_TABLE = "user_info";
		public const string USER_CITY_TABLE = "user_city";
		public const string CITY_TABLE = "city";
		public const string CITY_MAP_TABLE = "city_map";
		public const string KINGDOM_MAP_TABLE = "kingdom_map";
		public const string WORLD_MAP_TABLE = "world_map";
		public const string ZONE_BORDER_TABLE = "zone_border";
		public const string MARCH_TABLE = "march";
		public const string RALLY_TABLE = "rally";
		public const string CONSUMABLE_TABLE = "user_consumable";
		public const string INVENTORY_TABLE = "user_inventory";
		public const string STAT_TABLE = "user_stats";
		public const string RESEARCH_TABLE = "research";
		public const string CONTACTS_TABLE = "user_contacts";
		public const string QUEST_TABLE = "quest";
		public const string DAILY_QUEST_TABLE = "daily_quest";
		public const string TIMER_QUEST_TABLE = "timer_quest";
		public const string CHAT_ROOM_TABLE = "chat_room";
		public const string ROOM_MEMBER_TABLE = "chat_room_roster";
		public const string BOOKMARK_TABLE = "user_bookmark";
		public const string USER_PROFILE_TABLE = "user_profile";
		public const string BENEFIT_USER_TABLE = "user_benefit";
		public const string BENEFIT_ALLIANCE_TABLE = "alliance_benefit";
		public const string NPC_STORE_TABLE = "user_npc_store";
		public const string USER_HERO_TABLE = "user_hero";
		public const string LEGEND_TABLE = "legend";
		public const string TALENT_TABLE = "user_talent";
		public const string USER_DRAGON_TABLE = "user_dragon";
		public const string USER_DRAGON_SKILL_TABLE = "dragon_skill";
		public const string USER_TIMER_CHEST_TABLE = "user_timer_chest";
		public const string USER_CARD_TABLE = "user_card";
		public const string ALLIANCE_INFO_TABLE = "alliance";
		public const string ALLIANCE_INFO_STATS_TABLE = "alliance_info_stats";
		public const string ALLIANCEMEMBERS_TABLE = "alliance_member";
		public const string ALLIANCE_DIPLOMACY = "alliance_diplomacy";
		public const string ALLIANCE_TRADE = "alliance_trade";
		public const string ALLIANCE_HELP = "alliance_help";
		public const string ALLIANCE_GIFT_TABLE = "alliance_gift";
		public const string ALLIANCE_GIFT_USER_TABLE = "user_alliance_gift";
		public const string ALLIANCE_INVITE_APPLY_TABLE = "alliance_invite_apply";
		public const string ALLIANCE_TECH_TABLE = "alliance_tech";
		public const string ALLIANCE_STORE_TABLE = "alliance_store";
		public const string ALLIANCE_FORTRESS_TABLE = "alliance_fortress";

		/// <summary>
		/// Member titles as AllianceMemberData.title holds them, 1 (lowest rank) to 4 (general), 6 the
		/// leader and 5 the acting leader while the leader is away; 4 and up may manage the alliance.
		/// </summary>
		public static class AllianceMemberTitle
		{
			public const int general = 4;
			public const int tempHighLord = 5;
		}
	}
}
