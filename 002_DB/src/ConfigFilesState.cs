/*
 * A loader state: Prepare queues one download per FILES entry, and once the batch ends,
 * OnAllFileFinish parses every result as JSON and feeds ConfigManager in FILES order. A result
 * that does not parse to a Hashtable shows a retry prompt whose Retry reloads the whole list. Only
 * when every file parses does Finish report progress and tell Preloader.
 */
using System.Collections;

/// <summary>
/// Fetches the static tables from the CDN at the manifest's config version and hands each one, parsed,
/// to ConfigManager.AddData under its file name.
/// </summary>
public class ConfigFilesState : LoadBaseState
{
	/// <summary>
	/// The tables that ConfigManager.AddData takes, by file name without ConfigConst.str_json_tail.
	/// </summary>
	private static readonly string[] FILES = new string[]
	{
		"ConfigAddress", "activity_main", "activity_rank_reward", "activity_score_main", "activity_score_req",
		"adr_rewards", "alliance_buildings", "alliance_levels", "alliance_quest", "alliance_research_main",
		"alliance_research_tier", "alliance_shop", "audio_setup", "benefit_calc", "benefits", "boosts",
		"buildings", "daily_reward", "daily_reward_type", "dragon", "dragon_skill_group", "dragon_skill_main", "dragon_tendency_boost", "drop_main",
		"equipment_main", "equipment_property", "equipment_scroll", "equipment_scroll_chip",
		"event_fallen_knight_difficult", "event_fallen_knight_main", "event_fallen_knight_rank_reward",
		"event_fallen_knight_score_req", "game_configs", "gift_levels", "gift_types", "gve_boss", "hero_point",
		"iap_gold", "iap_package", "iap_package_group", "iap_rewards", "item_compose", "itemlist",
		"kingdom_definition", "legend", "notification", "npc", "npc_store", "player_profile", "quest_link_hud", "quests",
		"researches", "shop", "sign_in", "skill_display_effect", "stronghold_level_ratio", "tech", "tile_stats", "toast", "unit_stats",
		"vip_level", "wish_well", "wish_well_times", "world_encounter"
	};

	public override string Key
	{
		get
		{
			return "ConfigFilesState";
		}
	}

	protected override SplashDataConfig.Phase CurrentPhase
	{
		get
		{
			return SplashDataConfig.Phase.ConfigFiles;
		}
	}

	protected override void Prepare()
	{
		base.Prepare();
		Load();
	}

	private void Load()
	{
		for (int i = 0; i < FILES.Length; i++)
		{
			// The batch key is the bare file name; OnAllFileFinish uses it to fetch the result,
			// and ConfigManager uses it to pick the table.
			batch.Add(FILES[i], NetApi.inst.BuildConfigUrl(FILES[i] + ConfigConst.str_json_tail), null, false, LoaderManager.TYPE_OTHER);
		}
		LoaderManager.inst.Add(batch);
	}

	protected override void OnAllFileFinish(LoaderBatch batch)
	{
		base.OnAllFileFinish(batch);
		// A failed batch stops here, before any table is touched.
		if (IsFail)
		{
			return;
		}
		for (int i = 0; i < FILES.Length; i++)
		{
			LoaderInfo info = batch.GetResultInfo(FILES[i]);
			Hashtable table = Utils.Json2Object(Utils.ByteArray2String(info.ResData), true) as Hashtable;
			if (table == null)
			{
				// Tables fed before the bad file stay built; after Retry they are fed again, which
				// calls their BuildDB a second time.
				NetWorkDetector.Instance.RetryTip(Retry);
				return;
			}
			ConfigManager.inst.AddData(FILES[i], table);
		}
		Finish();
	}

	protected override void Retry()
	{
		base.Retry();
		Load();
	}

	protected override void Finish()
	{
		// Preloader hears of the finish only after the base Finish and the progress refresh have
		// run.
		base.Finish();
		RefreshProgress();
		Preloader.OnConfigFilesFinish();
	}
}
