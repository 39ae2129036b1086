/// <summary>
/// Holds the string names of the game's configuration tables in two parallel sets: bare keys, and
/// file names that add the .json extension. Nothing here is computed. Every file-name constant is
/// written out in full rather than built from its key and str_json_tail, so the two sets stay in
/// step only by hand. Checked entry by entry, every key has a file-name constant whose value is
/// that key followed by ".json". The reverse also holds.
/// </summary>
public class ConfigConst
{
    //key
    public const string str_json_tail = ".json";
    /// <summary>
    /// Key values are bare table names with no extension, and a constant's name does not always
    /// match its value. Trace a table by its value, not its name. Changing a value here also needs
    /// the same change to the matching str_json_file_ literal below.
    /// </summary>
    public const string str_config_file_Alliance_Gift = "alliance_gifts";
    public const string str_config_file_Alliance_Level = "alliance_levels";
    /// <summary>
    /// The value is "benefits", so this key names the benefits table; nothing in it says
    /// properties.
    /// </summary>
    public const string str_config_file_Properties = "benefits";
    public const string str_config_file_Buffs = "buff";
    public const string str_config_file_Building = "buildings";
    /// <summary>
    /// The value uses "damage", not "combat", so a search for the table by this constant's name
    /// will not find the file.
    /// </summary>
    public const string str_config_file_Combat_Effectiveness = "damage_effectiveness";
    public const string str_config_file_Enhance_Curve = "enhance_curves";
    /// <summary>
    /// The paired file-name constant is str_json_file_EquipmentSets, whose name differs in case and
    /// number from this key's name.
    /// </summary>
    public const string str_config_file_equipment_set = "equipment_set"; 
    public const string str_config_file_GameConfig = "game_configs";
    public const string str_config_file_Gift_Level = "gift_levels";
    public const string str_config_file_Gift_Type = "gift_types";
    public const string str_config_file_Hero_Equipment = "hero_equips";
    public const string str_config_file_Hero_Points = "hero_point";
    /// <summary>
    /// This shares the value "skill" with str_config_file_talent_tree. Anything keyed by the string
    /// sees one table for both constants, and editing one value alone splits them.
    /// </summary>
    public const string str_config_file_Skills = "skill";
    /// <summary>
    /// This shares the value "hero_skill" with str_config_file_player_talent, so both constants
    /// name the same table.
    /// </summary>
    public const string str_config_file_SkillLevels = "hero_skill";
    public const string str_config_file_IAP = "iap_shop";
    public const string str_config_file_KingdomConfig = "kingdom_configs";
    public const string str_config_file_KingdomDefinitions = "kingdom_definition";
    public const string str_config_file_Preset = "presets";
    public const string str_config_file_regions = "pve_regions";
    public const string str_config_file_chapters = "pve_chapters";
    public const string str_config_file_encounters = "pve_encounter";
    public const string str_config_file_zones = "pve_zone";
    public const string str_config_file_Quest = "quests";
    public const string str_config_file_goto = "goto";
    /// <summary>
    /// Techs names "tech", while TechLevels names "researches". The two values do not share a stem
    /// even though the constant names do.
    /// </summary>
    public const string str_config_file_Techs = "tech";
    public const string str_config_file_TechLevels = "researches";
    public const string str_config_file_Secret_Gift = "secret_gifts";
    /// <summary>
    /// Shop names "shop_item" and New_Shop names "shop". These are separate tables, and the shorter
    /// value belongs to the constant called New_Shop.
    /// </summary>
    public const string str_config_file_Shop = "shop_item";
    public const string str_config_file_Title_Buffs = "title_buff";
    public const string str_config_file_Toast = "toast";
    public const string str_config_file_Unit_Statistics = "unit_stats";
    public const string str_config_file_Tile_Statistics = "tile_stats";
    public const string str_config_file_Lookup = "lookup";
    public const string str_config_file_VIP_level = "vip_level";
    public const string str_config_file_stats = "stats";
    public const string str_config_file_essence_chest = "essence_chest";
    public const string str_config_file_world_encounter = "world_encounter";
    public const string str_config_file_mini_wonder = "mini_wonder";
    public const string str_config_file_benefit_calc = "benefit_calc";
    public const string str_config_file_audio = "audio_setup";
    /// <summary>
    /// The value is "itemlist", and its file-name constant is str_json_file_Items, with an added
    /// plural.
    /// </summary>
    public const string str_config_file_Item = "itemlist";
    /// <summary>
    /// The alliance research keys pair with str_json_file_allianceTechs and
    /// str_json_file_allianceTechTiers, which add a plural s that the keys lack.
    /// </summary>
    public const string str_config_file_allianceTech = "alliance_research_main";
    public const string str_config_file_allianceTechTier = "alliance_research_tier";
    public const string str_config_file_alliance_quests = "alliance_quest";
    public const string str_config_file_alliance_shop = "alliance_shop";
    public const string str_config_file_New_Shop = "shop";
    public const string str_config_file_boosts = "boosts";
    public const string str_config_file_rally_slots = "rally_slots";
    public const string str_config_file_images = "images_info";
    public const string str_config_file_legend = "legend";
    public const string str_config_file_legend_point = "legend_point";
    public const string str_config_file_legend_skill = "legend_skill";
    public const string str_config_file_legend_tower = "legend_tower";
    /// <summary>
    /// This value is the only one in mixed case, so it must be matched with exactly this spelling
    /// and case wherever it is compared.
    /// </summary>
    public const string str_config_file_config_address = "ConfigAddress";
    /// <summary>
    /// These two reuse the values of str_config_file_Skills and str_config_file_SkillLevels above,
    /// so each pair always resolves to the same table.
    /// </summary>
    public const string str_config_file_talent_tree = "skill";
    public const string str_config_file_player_talent = "hero_skill";
    public const string str_config_file_hero_skill_active = "hero_skill_active";
    public const string str_config_file_legend_slots = "legend_slots";
    public const string str_config_file_effect = "skill_display_effect";
    public const string str_config_file_npc_store = "npc_store";
    /// <summary>
    /// The value says "unblock" and the constant says "block"; the value is what names the table.
    /// </summary>
    public const string str_config_file_rural_block = "rural_unblock";
    public const string str_config_file_npc_store_refresh_price = "npc_store_refresh_price";
    public const string str_config_file_rural_building_limit = "rural_building_num";
    /// <summary>
    /// The value is "daily_reward_type", and the paired file-name constant is
    /// str_json_file_daily_activies. That name differs from this one by its first letter.
    /// </summary>
    public const string str_config_file_aily_activies = "daily_reward_type";
    public const string str_config_file_daily_activies_reward = "daily_reward";
    /// <summary>
    /// The reward factor table is stored under "stronghold_level_ratio", a value that shares no
    /// words with the constant's name.
    /// </summary>
    public const string str_config_file_daily_activies_reward_factor = "stronghold_level_ratio";
    public const string str_config_file_festival_activies = "festival_main";
    public const string str_config_file_sign_in = "sign_in";
    public const string str_config_file_drop_group = "drop_group";
    public const string str_config_file_drop_main = "drop_main";
    public const string str_config_file_wish_well = "wish_well";
    public const string str_config_file_wish_well_times = "wish_well_times";
    public const string str_config_file_activity_main = "activity_main";
    public const string str_config_file_activity_step = "activity_step";
    public const string str_config_file_activity_score_req = "activity_score_req";
    public const string str_config_file_activity_rank_reward = "activity_rank_reward";
    public const string str_config_file_activity_main_score = "activity_score_main";
    /// <summary>
    /// All four fallen knight values carry an "event_" prefix that the constant names leave out.
    /// </summary>
    public const string str_config_file_fallen_knight_score_req = "event_fallen_knight_score_req";
    public const string str_config_file_fallen_knight_main = "event_fallen_knight_main";
    public const string str_config_file_fallen_knight_difficult = "event_fallen_knight_difficult";
    public const string str_config_file_fallen_knight_rank_reward = "event_fallen_knight_rank_reward";
    /// <summary>
    /// These last three constants drop the "file_" part of the naming pattern. Their file-name
    /// pairs are str_json_file_help, str_json_file_notification and
    /// str_json_file_alliance_buildings, with the last one plural.
    /// </summary>
    public const string str_config_help = "help_inside";
    public const string str_config_notification = "notification";
    public const string str_config_alliance_building = "alliance_buildings";


    //json file
    public const string str_json_file_Gift_Type = "gift_types.json";
    /// <summary>
    /// Each value below is a key from the set above plus ".json", written as a literal. The order
    /// here is not the order of the keys, so match entries by value, not by position.
    /// </summary>
    public const string str_json_file_Properties = "benefits.json";
    public const string str_json_file_Hero_Equipment = "hero_equips.json";
    public const string str_json_file_KingdomDefinitions = "kingdom_definition.json";
    public const string str_json_file_Shop = "shop_item.json";
    public const string str_json_file_IAP = "iap_shop.json";
    public const string str_json_file_Enhance_Curve = "enhance_curves.json";
    public const string str_json_file_Title_Buffs = "title_buff.json";
    public const string str_json_file_Building = "buildings.json";
    public const string str_json_file_Combat_Effectiveness = "damage_effectiveness.json";
    public const string str_json_file_Hero_Points = "hero_point.json";
    public const string str_json_file_GameConfig = "game_configs.json";
    public const string str_json_file_Alliance_Gift = "alliance_gifts.json";
    public const string str_json_file_Unit_Statistics = "unit_stats.json";
    public const string str_json_file_Gift_Level = "gift_levels.json";
    public const string str_json_file_Secret_Gift = "secret_gifts.json";
    public const string str_json_file_KingdomConfig = "kingdom_configs.json";
    public const string str_json_file_Preset = "presets.json";
    public const string str_json_file_Techs = "tech.json";
    public const string str_json_file_TechLevels = "researches.json";
    public const string str_json_file_Buffs = "buff.json";
    /// <summary>
    /// "skill.json" and "hero_skill.json" appear again as str_json_file_talent_tree and
    /// str_json_file_player_talent, in line with the shared key values.
    /// </summary>
    public const string str_json_file_Skills = "skill.json";
    public const string str_json_file_SkillLevels = "hero_skill.json";
    public const string str_json_file_regions = "pve_regions.json";
    public const string str_json_file_chapters = "pve_chapters.json";
    public const string str_json_file_zones = "pve_zone.json";
    public const string str_json_file_encounters = "pve_encounter.json";
    public const string str_json_file_Quest = "quests.json";
    public const string str_json_file_Goto = "goto.json";
    public const string str_json_file_Tile_Statistics = "tile_stats.json";
    public const string str_json_file_Alliance_Level = "alliance_levels.json";
    public const string str_json_file_EquipmentSets = "equipment_set.json";
    public const string str_json_file_Lookup = "lookup.json";
    public const string str_json_file_VIP_level = "vip_level.json";
    public const string str_json_file_stats = "stats.json";
    public const string str_json_file_essence_chest = "essence_chest.json";
    public const string str_json_file_Toast = "toast.json";
    public const string str_json_file_World_Encounter = "world_encounter.json";
    public const string str_json_file_mini_wonder = "mini_wonder.json";
    public const string str_json_file_benefit_calc = "benefit_calc.json";
    public const string str_json_file_audio = "audio_setup.json";
    public const string str_json_file_Items = "itemlist.json";
    public const string str_json_file_allianceTechs = "alliance_research_main.json";
    public const string str_json_file_allianceTechTiers = "alliance_research_tier.json";
    public const string str_json_file_AllianceQuests = "alliance_quest.json";
    public const string str_json_file_AllianceShop = "alliance_shop.json";
    public const string str_json_file_New_Shop = "shop.json";
    public const string str_json_file_boosts = "boosts.json";
    public const string str_json_file_rally_slots = "rally_slots.json";
    public const string str_json_file_images = "images_info.json";
    public const string str_json_file_legend = "legend.json";
    public const string str_json_file_legend_point = "legend_point.json";
    public const string str_json_file_legend_skill = "legend_skill.json";
    public const string str_json_file_legend_tower = "legend_tower.json";
    /// <summary>
    /// The mixed-case file name matches the mixed-case key str_config_file_config_address.
    /// </summary>
    public const string str_json_file_config_address = "ConfigAddress.json";
    public const string str_json_file_talent_tree = "skill.json";
    public const string str_json_file_player_talent = "hero_skill.json";
    public const string str_json_file_hero_skill_active = "hero_skill_active.json";
    public const string str_json_file_legend_slots = "legend_slots.json";
    public const string str_json_file_effect = "skill_display_effect.json";
    public const string str_json_file_npc_store = "npc_store.json";
    public const string str_json_file_rural_block = "rural_unblock.json";
    public const string str_json_file_npc_store_refresh_price = "npc_store_refresh_price.json";
    public const string str_json_file_rural_building_limit = "rural_building_num.json";
    /// <summary>
    /// This pairs with the key str_config_file_aily_activies, whose value is "daily_reward_type".
    /// </summary>
    public const string str_json_file_daily_activies = "daily_reward_type.json";
    public const string str_json_file_daily_activies_reward = "daily_reward.json";
    public const string str_json_file_daily_activies_reward_factor = "stronghold_level_ratio.json";
    public const string str_json_file_festival_activies = "festival_main.json";
    public const string str_json_file_sign_in = "sign_in.json";
    public const string str_json_file_drop_group = "drop_group.json";
    public const string str_json_file_drop_main = "drop_main.json";
    public const string str_json_file_wish_well = "wish_well.json";
    public const string str_json_file_wish_well_times = "wish_well_times.json";
    public const string str_json_file_activity_main = "activity_main.json";
    public const string str_json_file_activity_step = "activity_step.json";
    public const string str_json_file_activity_score_req = "activity_score_req.json";
    public const string str_json_file_activity_rank_reward = "activity_rank_reward.json";
    public const string str_json_file_activity_main_score = "activity_score_main.json";
    public const string str_json_file_fallen_knight_score_req = "event_fallen_knight_score_req.json";
    public const string str_json_file_fallen_knight_main = "event_fallen_knight_main.json";
    public const string str_json_file_fallen_knight_difficult = "event_fallen_knight_difficult.json";
    public const string str_json_file_fallen_knight_rank_reward = "event_fallen_knight_rank_reward.json";
    /// <summary>
    /// This pairs with str_config_help, whose value is "help_inside".
    /// </summary>
    public const string str_json_file_help = "help_inside.json";
    public const string str_json_file_alliance_buildings = "alliance_buildings.json";
    public const string str_json_file_notification = "notification.json";
}
