/// <summary>
/// Holds the string keys for music and sound effects. When a key is passed to
/// AudioManager.PlaySound or PlayBGM, its value, not the constant's name, is looked up in
/// ConfigManager.inst.DB_Audio. A key with no entry there plays nothing, so changing a value here
/// changes which table row is used.
/// </summary>
public class AudioNameConst
{
    /// <summary>
    /// Music keys. PlayBGM loads these asynchronously and unloads the previous track once the new
    /// one plays.
    /// </summary>
    public const string BGM_CITY = "bgm_city2";
    public const string BGM_KINGDOM = "bgm_kingdom2";
    public const string BGM_CITY_ON_FIRE = "bgm_city_on_fire";

    public const string BGM_OPENING = "bgm_opening";

    /// <summary>
    /// Interface effects. PlaySound ignores a second play of the same key while the first is still
    /// sounding, so rapid repeats of one key do not overlap.
    /// </summary>
    public const string SFX_UI_CLICK = "sfx_ui_click";
    public const string SFX_UI_COMFIRM = "sfx_ui_comfirm";
    public const string SFX_UI_CANCEL = "sfx_ui_cancel";

    public const string SFX_HARVEST_BARRACKS = "sfx_harvest_barracks";
    public const string SFX_HARVEST_STABLES = "sfx_harvest_stables";
    public const string SFX_HARVEST_RANGE = "sfx_harvest_range";
    public const string SFX_HARVEST_SANCTUM = "sfx_harvest_sanctum";
    public const string SFX_HARVEST_WORKSHOP = "sfx_harvest_workshop";
    public const string SFX_HARVEST_FORGE = "sfx_harvest_forge";
    public const string SFX_HARVEST_WALL = "sfx_harvest_wall";
    /// <summary>
    /// The value of this constant is the traps key, so that row is the one looked up.
    /// </summary>
    public const string SFX_HARVEST_FORTRESS = "sfx_harvest_traps";

    public const string SFX_HARVEST_FARM = "sfx_harvest_farm";

    public const string SFX_HARVEST_SAWMILL = "sfx_harvest_sawmill";

    public const string SFX_HARVEST_MINE = "sfx_harvest_mine";

    /// <summary>
    /// The value of this constant is the fortress key, so that row is the one looked up.
    /// </summary>
    public const string SFX_HARVEST_HOUSE = "sfx_harvest_fortress";

    public const string SFX_TROOP_TRAINING_START = "sfx_troop_training_start";
    public const string SFX_TROOP_TRAINING_COMPLETE = "sfx_troop_training_complete";

    /// <summary>
    /// March keys. Each is its own saPair entry, so different march sounds can play at once while a
    /// single key cannot sound over itself.
    /// </summary>
    public const string SFX_MARCH_BEGIN = "sfx_march_begin";
    public const string SFX_MARCH_ARRIVE = "sfx_march_arrive";
    public const string SFX_MARCH_RETURNED = "sfx_march_returned";
    public const string SFX_MARCH_SPEED_UP = "sfx_march_speed_up";
    public const string SFX_MARCH_ATTACKING = "sfx_march_attacking";

    public const string SFX_KINGDOM_SCOUT_BEGIN = "sfx_kingdom_scout_begin";
    public const string SFX_KINGDOM_SCOUT_ARRIVE = "sfx_kingdom_scout_arrive";
    public const string SFX_KINGDOM_SCOUT_RETRUN = "sfx_kingdom_scout_return";

    /// <summary>
    /// Monster click keys share the sfx_monster_click_ prefix with the creature name appended.
    /// </summary>
    public const string SFX_MONSTER_CLICK_GOBLIN = "sfx_monster_click_goblin";
    public const string SFX_MONSTER_CLICK_LIZARD = "sfx_monster_click_lizard";
    public const string SFX_MONSTER_CLICK_CYCLOPS = "sfx_monster_click_cyclops";
    public const string SFX_MONSTER_CLICK_DRAGON = "sfx_monster_click_dragon";
    public const string SFX_MONSTER_CLICK_DOG = "sfx_monster_click_dog";
    public const string SFX_MONSTER_CLICK_WOLF = "sfx_monster_click_wolf";

    public const string SFX_HAVEST_TIMED_CHEST = "sfx_harvest_timed_chest";

    /// <summary>
    /// Trading post, teleport and map-click keys; any key missing from the audio table makes
    /// PlaySound return without a sound.
    /// </summary>
    public const string SFX_CITY_CLICK_TRADING_POST = "sfx_city_click_trading_post";
    public const string SFX_CITY_TRADING_POST_BUY = "sfx_city_trading_post_buy";
    public const string SFX_CITY_TRADING_POST_REFRESH = "sfx_city_trading_post_refresh";
    public const string SFX_TELEPORT = "sfx_teleport";
    public const string SFX_KINGDOM_MAP_CLICK_SPACE = "sfx_kingdom_map_click_space";
    public const string SFX_KINGDOM_MAP_CLICK_WATER = "sfx_kingdom_map_click_water";
    public const string SFX_KINGDOM_MAP_CLICK_ROCK = "sfx_kingdom_map_click_rock";
    public const string SFX_SWITCH_CITY_KINGDOM = "sfx_switch_city_kingdom";
    public const string SFX_KINGDOM_MAP_CLICK_CITY = "sfx_kingdom_map_click_city";

    public const string SFX_ALLIANCE_HELP_REQUEST = "sfx_alliance_help_request";

    public const string SFX_MARCH_RESOURCES = "sfx_march_resources";

    public const string SFX_UI_SIGNIN = "sfx_ui_signin";

    public const string SFX_CITY_CLICK_SIGNIN_REWARDS = "sfx_city_click_signin_rewards";

    public const string SFX_CITY_CLICK_WISHING_WELL = "sfx_city_click_wishing_well";

    public const string SFX_CITY_MAKE_WISH = "sfx_city_make_wish";

    public const string SFX_CITY_DAILY_ACTIVITY_REWARD = "sfx_city_daily_activity_reward";

    public const string SFX_ITEM_DRAGON_POWER_BUY = "sfx_item_dragon_power_buy";

    public const string SFX_ITEM_BUY = "sfx_item_buy";

    public const string SFX_CITY_DRAGON_SKILL_ASSIGN = "sfx_city_dragon_skill_assign";

    public const string SFX_CITY_CLICK_EVENT_CENTER = "sfx_city_click_event_center";

    public const string SFX_CITY_CLICK_TAVERN = "sfx_city_click_tavern";

    public const string SFX_GVE_CAMP_CLICK = "sfx_gve_camp_click";

    public const string SFX_ITEM_USE = "sfx_item_use";
}
