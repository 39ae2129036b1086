/*
 * One lazily created instance serves the whole game through inst, and every table sits in a public
 * field that other code reads directly. The fields stay null until Init, so Init has to come
 * before any AddData call. After that, each string-keyed call hands one parsed file to a single
 * table's build method, and some tables, such as DB_AllianceTech and DB_DailyActivy, take more
 * than one file. The static helpers read cells of ArrayList rows found by header name, turning
 * them into text or numbers in the invariant culture.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds the static config tables. Init creates them empty; AddData builds one from a config
/// file's parsed content, by the file's name (the names of ConfigConst and the few named here),
/// and keeps any other data under its internal id. ClearData drops everything loaded.
/// </summary>
public class ConfigManager
{
	/// <summary>
	/// Created on the first read of inst, not when the type loads.
	/// </summary>
	private static ConfigManager _inst;

	public static ConfigManager inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = new ConfigManager();
			}
			return _inst;
		}
	}
	/// <summary>
	/// Every table field is public and null until Init runs; callers reach the tables as
	/// ConfigManager.inst.DB_ followed by the table name.
	/// </summary>
	public ConfigItem DB_Items;
	public ConfigGameConfig DB_GameConfig;
	public ConfigBuilding DB_Building;
	public ConfigProperties DB_Properties;
	public ConfigUnit_Statistics DB_Unit_Statistics;
	public ConfigBenefitCalc DB_BenefitCalc;
	public ConfigShop DB_Shop;
	public ConfigEquipmentMain DB_EquipmentMain;
	public ConfigEquipmentProperty DB_EquipmentProperty;
	public ConfigEquipmentScroll DB_EquipmentScroll;
	public ConfigEquipmentScrollChip DB_EquipmentScrollChip;
	public ConfigDragon DB_ConfigDragon;
	/// <summary>
	/// ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId reads this table through inst, so
	/// skill-to-group lookups need both files loaded.
	/// </summary>
	public ConfigDragonSkillMain DB_ConfigDragonSkillMain;
	public ConfigDragonSkillGroup DB_ConifgDragonSkillGroup;
	public ConfigDragonTendencyBoost DB_ConfigDragonTendencyBoost;
	public ConfigHero_Point DB_Hero_Point;
	public ConfigHero_Equipment DB_Hero_Equipment;
	public ConfigAllianceTech DB_AllianceTech;
	public ConfigAllianceBuildings DB_AllianceBuildings;
	public ConfigAllianceShop DB_AllianceShop;
	public ConfigAllianceQuest DB_AllianceQuest;
	public ConfigAlliance_Level DB_Alliance_Level;
	public ConfigGift_Level DB_Gift_Level;
	public ConfigGift_Type DB_Gift_Type;
	public ConfigNPC DB_NPC;
	public ConfigNpcStore DB_NpcStore;
	public ConfigWishWell DB_WishWell;
	public ConfigWishWellTimes DB_WishWellTimes;
	public ConfigToast DB_Toast;
	public ConfigIAPRewards DB_IAPRewards;
	public ConfigIAPPackage DB_IAPPackage;
	public ConfigIAPPackageGroup DB_IAPPackageGroup;
	public ConfigIAPGold DB_IAPGold;
	public ConfigDailyActivy DB_DailyActivy;
	public ConfigActivityMain DB_ActivityMain;
	public ConfigActivityMainSub DB_ActivityMainSub;
	public ConfigActivityRankReward DB_ActivityRankReward;
	public ConfigActivityRequirement DB_ActivityRequirement;
	public ConfigFallenKnightMain DB_FallenKnightMain;
	public ConfigFallenKnightDifficult DB_FallenKnightDifficult;
	public ConfigFallenKnightRankReward DB_FallenKnightRankReward;
	public ConfigFallenKnightScoreReq _DB_FallenKnightScoreReq;
	public ConfigWorldEncounter DB_WorldEncount;
	public ConfigVIP_Level DB_VIP_Level;
	public ConfigTechs DB_Techs;
	public ConfigTechLevels DB_TechLevels;
	public ConfigLegend DB_Legend;
	public ConfigKingdomDefinitions DB_KingdomDefinitions;
	public ConfigAddress DB_ConfigAddress;
	public ConfigADR DB_ConfigADR;
	public ConfigBoosts DB_Boosts;
	public ConfigAudio DB_Audio;
	public ConfigQuestLinkHud DB_QuestLinkHud;
	public ConfigQuest DB_Quest;
	public ConfigPlayerProfile DB_PlayerProfile;
	public ConfigNotifications DB_Notifications;
	public ConfigItemCompose DB_ItemCompose;
	public ConfigTile_Statistics DB_Tile_Statistics;
	public ConfigSignIn DB_SignIn;
	public ConfigDropMain DB_DropMain;
	public ConfigGveBoss DB_GveBoss;
	public ConfigEffect DB_Effect;

	/// <summary>
	/// Holds the entries stored by AddData(int, object), apart from the tables.
	/// </summary>
	private Dictionary<int, object> m_DataByInternalId = new Dictionary<int, object>();

	/// <summary>
	/// Replaces every table with a new empty one, so calling it again discards all built data;
	/// references to old tables taken earlier keep pointing at the old objects.
	/// </summary>
	public void Init()
	{
		DB_Items = new ConfigItem();
		DB_GameConfig = new ConfigGameConfig();
		DB_Building = new ConfigBuilding();
		DB_Properties = new ConfigProperties();
		DB_Unit_Statistics = new ConfigUnit_Statistics();
		DB_BenefitCalc = new ConfigBenefitCalc();
		DB_Shop = new ConfigShop();
		DB_EquipmentMain = new ConfigEquipmentMain();
		DB_EquipmentProperty = new ConfigEquipmentProperty();
		DB_EquipmentScroll = new ConfigEquipmentScroll();
		DB_EquipmentScrollChip = new ConfigEquipmentScrollChip();
		DB_ConfigDragon = new ConfigDragon();
		DB_ConfigDragonSkillMain = new ConfigDragonSkillMain();
		DB_ConifgDragonSkillGroup = new ConfigDragonSkillGroup();
		DB_ConfigDragonTendencyBoost = new ConfigDragonTendencyBoost();
		DB_Hero_Point = new ConfigHero_Point();
		DB_Hero_Equipment = new ConfigHero_Equipment();
		DB_AllianceTech = new ConfigAllianceTech();
		DB_AllianceBuildings = new ConfigAllianceBuildings();
		DB_AllianceShop = new ConfigAllianceShop();
		DB_AllianceQuest = new ConfigAllianceQuest();
		DB_Alliance_Level = new ConfigAlliance_Level();
		DB_Gift_Level = new ConfigGift_Level();
		DB_Gift_Type = new ConfigGift_Type();
		DB_NPC = new ConfigNPC();
		DB_NpcStore = new ConfigNpcStore();
		DB_WishWell = new ConfigWishWell();
		DB_WishWellTimes = new ConfigWishWellTimes();
		DB_Toast = new ConfigToast();
		DB_IAPRewards = new ConfigIAPRewards();
		DB_IAPPackage = new ConfigIAPPackage();
		DB_IAPPackageGroup = new ConfigIAPPackageGroup();
		DB_IAPGold = new ConfigIAPGold();
		DB_DailyActivy = new ConfigDailyActivy();
		DB_ActivityMain = new ConfigActivityMain();
		DB_ActivityMainSub = new ConfigActivityMainSub();
		DB_ActivityRankReward = new ConfigActivityRankReward();
		DB_ActivityRequirement = new ConfigActivityRequirement();
		DB_FallenKnightMain = new ConfigFallenKnightMain();
		DB_FallenKnightDifficult = new ConfigFallenKnightDifficult();
		DB_FallenKnightRankReward = new ConfigFallenKnightRankReward();
		_DB_FallenKnightScoreReq = new ConfigFallenKnightScoreReq();
		DB_WorldEncount = new ConfigWorldEncounter();
		DB_VIP_Level = new ConfigVIP_Level();
		DB_Techs = new ConfigTechs();
		DB_TechLevels = new ConfigTechLevels();
		DB_Legend = new ConfigLegend();
		DB_KingdomDefinitions = new ConfigKingdomDefinitions();
		DB_ConfigAddress = new ConfigAddress();
		DB_ConfigADR = new ConfigADR();
		DB_Boosts = new ConfigBoosts();
		DB_Audio = new ConfigAudio();
		DB_QuestLinkHud = new ConfigQuestLinkHud();
		DB_Quest = new ConfigQuest();
		DB_PlayerProfile = new ConfigPlayerProfile();
		DB_Notifications = new ConfigNotifications();
		DB_ItemCompose = new ConfigItemCompose();
		DB_Tile_Statistics = new ConfigTile_Statistics();
		DB_SignIn = new ConfigSignIn();
		DB_DropMain = new ConfigDropMain();
		DB_GveBoss = new ConfigGveBoss();
		DB_Effect = new ConfigEffect();
		// Emptied here, so that ClearData also drops the entries stored by internal id.
		m_DataByInternalId.Clear();
	}

	/// <summary>
	/// Builds the table that the config file of this name feeds; an unknown name is logged and
	/// left alone.
	/// </summary>
	public void AddData(string key, object data)
	{
		// Case labels are compile-time constants, so each ConfigConst name used here is a const
		// string. Matching is exact and case-sensitive, and the key is the file name without its
		// extension, as ConfigFilesState passes it.
		switch (key)
		{
			// A key met twice calls BuildDB again on the same object. For the tables shown, such
			// as ConfigBoosts and ConfigAllianceShop, this reassigns their maps through Parse's
			// out parameters and rebuilds their derived lists.
			case ConfigConst.str_config_file_Item:
				// data is passed on unchanged as object; each BuildDB converts it itself, as the
				// shown ones do with as Hashtable.
				DB_Items.BuildDB(data);
				break;
			case ConfigConst.str_config_file_GameConfig:
				DB_GameConfig.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Building:
				DB_Building.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Properties:
				DB_Properties.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Unit_Statistics:
				DB_Unit_Statistics.BuildDB(data);
				break;
			case ConfigConst.str_config_file_benefit_calc:
				DB_BenefitCalc.BuildDB(data);
				break;
			case ConfigConst.str_config_file_New_Shop:
				DB_Shop.BuildDB(data);
				break;
			// Files named by literal strings here must spell the same names as the FILES list that
			// loads them.
			case "equipment_main":
				DB_EquipmentMain.BuildDB(data);
				break;
			case "equipment_property":
				DB_EquipmentProperty.BuildDB(data);
				break;
			case "equipment_scroll":
				DB_EquipmentScroll.BuildDB(data);
				break;
			case "equipment_scroll_chip":
				DB_EquipmentScrollChip.BuildDB(data);
				break;
			case "dragon":
				DB_ConfigDragon.BuildDB(data);
				break;
			case "dragon_skill_main":
				DB_ConfigDragonSkillMain.BuildDB(data);
				break;
			case "dragon_skill_group":
				DB_ConifgDragonSkillGroup.BuildDB(data);
				break;
			case "dragon_tendency_boost":
				DB_ConfigDragonTendencyBoost.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Hero_Points:
				DB_Hero_Point.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Hero_Equipment:
				DB_Hero_Equipment.BuildDB(data);
				break;
			case ConfigConst.str_config_file_allianceTech:
				DB_AllianceTech.BuildDB(data);
				break;
			// BuildTierDB puts the tier file into the same DB_AllianceTech object that BuildDB
			// fed, so both files land in one table object.
			case ConfigConst.str_config_file_allianceTechTier:
				DB_AllianceTech.BuildTierDB(data);
				break;
			case ConfigConst.str_config_alliance_building:
				DB_AllianceBuildings.BuildDB(data);
				break;
			case ConfigConst.str_config_file_alliance_shop:
				DB_AllianceShop.BuildDB(data);
				break;
			case ConfigConst.str_config_file_alliance_quests:
				DB_AllianceQuest.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Alliance_Level:
				DB_Alliance_Level.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Gift_Level:
				DB_Gift_Level.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Gift_Type:
				DB_Gift_Type.BuildDB(data);
				break;
			case "npc":
				DB_NPC.BuildDB(data);
				break;
			case ConfigConst.str_config_file_npc_store:
				DB_NpcStore.BuildDB(data);
				break;
			case ConfigConst.str_config_file_wish_well:
				DB_WishWell.BuildDB(data);
				break;
			case ConfigConst.str_config_file_wish_well_times:
				DB_WishWellTimes.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Toast:
				DB_Toast.BuildDB(data);
				break;
			case "iap_rewards":
				DB_IAPRewards.BuildDB(data);
				break;
			case "iap_package":
				DB_IAPPackage.BuildDB(data);
				break;
			case "iap_package_group":
				DB_IAPPackageGroup.BuildDB(data);
				break;
			case "iap_gold":
				DB_IAPGold.BuildDB(data);
				break;
			// Each of the three daily files has its own DB_DailyActivy build method, so the key
			// alone selects which part is built.
			case ConfigConst.str_config_file_aily_activies:
				DB_DailyActivy.BuildDB_DailyActivyInfo(data);
				break;
			case ConfigConst.str_config_file_daily_activies_reward:
				DB_DailyActivy.BuildDB_DailyActiveRewardInfo(data);
				break;
			case ConfigConst.str_config_file_daily_activies_reward_factor:
				DB_DailyActivy.BuildDB_DailyRewardFactor(data);
				break;
			case ConfigConst.str_config_file_activity_main:
				DB_ActivityMain.BuildDB(data);
				break;
			// This file feeds DB_ActivityMainSub, whose rows are event rounds.
			case ConfigConst.str_config_file_activity_main_score:
				DB_ActivityMainSub.BuildDB(data);
				break;
			case ConfigConst.str_config_file_activity_rank_reward:
				DB_ActivityRankReward.BuildDB(data);
				break;
			case ConfigConst.str_config_file_activity_score_req:
				DB_ActivityRequirement.BuildDB(data);
				break;
			case ConfigConst.str_config_file_fallen_knight_main:
				DB_FallenKnightMain.BuildDB(data);
				break;
			case ConfigConst.str_config_file_fallen_knight_difficult:
				DB_FallenKnightDifficult.BuildDB(data);
				break;
			case ConfigConst.str_config_file_fallen_knight_rank_reward:
				DB_FallenKnightRankReward.BuildDB(data);
				break;
			case ConfigConst.str_config_file_fallen_knight_score_req:
				_DB_FallenKnightScoreReq.BuildDB(data);
				break;
			case ConfigConst.str_config_file_world_encounter:
				DB_WorldEncount.BuildDB(data);
				break;
			case ConfigConst.str_config_file_VIP_level:
				DB_VIP_Level.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Techs:
				DB_Techs.BuildDB(data);
				break;
			case ConfigConst.str_config_file_TechLevels:
				DB_TechLevels.BuildDB(data);
				break;
			case ConfigConst.str_config_file_legend:
				DB_Legend.BuildDB(data);
				break;
			case ConfigConst.str_config_file_KingdomDefinitions:
				DB_KingdomDefinitions.BuildDB(data);
				break;
			case ConfigConst.str_config_file_config_address:
				DB_ConfigAddress.BuildDB(data);
				break;
			case "adr_rewards":
				DB_ConfigADR.BuildDB(data);
				break;
			case ConfigConst.str_config_file_boosts:
				DB_Boosts.BuildDB(data);
				break;
			case ConfigConst.str_config_file_audio:
				DB_Audio.BuildDB(data);
				break;
			case "quest_link_hud":
				DB_QuestLinkHud.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Quest:
				DB_Quest.BuildDB(data);
				break;
			case "player_profile":
				DB_PlayerProfile.BuildDB(data);
				break;
			case ConfigConst.str_config_notification:
				DB_Notifications.BuildDB(data);
				break;
			case "item_compose":
				DB_ItemCompose.BuildDB(data);
				break;
			case ConfigConst.str_config_file_Tile_Statistics:
				DB_Tile_Statistics.BuildDB(data);
				break;
			case ConfigConst.str_config_file_sign_in:
				DB_SignIn.BuildDB(data);
				break;
			case ConfigConst.str_config_file_drop_main:
				DB_DropMain.BuildDB(data);
				break;
			case "gve_boss":
				DB_GveBoss.BuildDB(data);
				break;
			case ConfigConst.str_config_file_effect:
				DB_Effect.BuildDB(data);
				break;
			// An unknown name only logs a warning, so a file with a misspelled name downloads but
			// fills no table.
			default:
				D.warn("ConfigManager: no table for config file {0}", key);
				break;
		}
	}

	/// <summary>
	/// Keeps a loaded entry (a stat event…) under its internal id; a repeated id replaces it.
	/// </summary>
	public void AddData(int internalId, object data)
	{
		m_DataByInternalId[internalId] = data;
	}

	public void ClearData()
	{
		// Runs Init again: new empty tables and a cleared m_DataByInternalId.
		Init();
	}

	/// <summary>
	/// Column of a name in a table's headers, -1 when it has none.
	/// </summary>
	public static int GetIndex(ArrayList headers, string name)
	{
		// ArrayList.IndexOf compares with Equals, so the name must match a header exactly, case
		// included; with duplicate headers, the first column wins.
		return headers.IndexOf(name);
	}

	/// <summary>
	/// A row's cell as text; empty for a missing column or cell.
	/// </summary>
	public static string GetString(ArrayList row, int index)
	{
		// Guards before indexing, so a short row or a -1 from GetIndex reads as empty instead of
		// throwing.
		if (index < 0 || index >= row.Count || row[index] == null)
		{
			return string.Empty;
		}
		// The invariant culture keeps numbers in a fixed form: a cell holding the double 1.5 gives
		// "1.5" on any device locale, which GetDouble can parse back.
		return System.Convert.ToString(row[index], CultureInfo.InvariantCulture);
	}

	public static int GetInt(ArrayList row, int index)
	{
		// The cast truncates toward zero: "3.9" gives 3 and "-2.7" gives -2, with no rounding.
		return (int)GetDouble(row, index);
	}

	public static float GetFloat(ArrayList row, int index)
	{
		// Parsed as a double first, then narrowed, so "0.1" becomes the nearest float.
		return (float)GetDouble(row, index);
	}

	/// <summary>
	/// A row's cell as a number; 0 for a missing column, an empty cell or text that is no number.
	/// </summary>
	public static double GetDouble(ArrayList row, int index)
	{
		double value;
		// TryParse sets value to 0 on failure, and its result is ignored. NumberStyles.Float
		// accepts signs, a decimal point, an exponent and surrounding spaces, but no thousands
		// separator: " 1e3 " gives 1000, while "1,000" gives 0.
		double.TryParse(GetString(row, index), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}
}
