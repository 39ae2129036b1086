/*
 * Builds one shared table that maps string keys to the settings of the buttons in the city's
 * circular touch menu. The first read of Instance creates the object and fills the table through
 * Init, and callers then look entries up through CircleBtnPair. Create empties and refills the
 * table, which rebinds every callback to whatever handler objects exist at that moment.
 */
using System.Collections.Generic;
using UI;

public class CityCircleBtnCollection
{

	#region singleton implement
	/// <summary>
	/// Created lazily by the Instance getter and never reset, so the same object lives for the rest
	/// of the run.
	/// </summary>
	private static CityCircleBtnCollection _instance = null;
	
	/// <summary>
	/// The default string comparer is case-sensitive, so lookups must use the exact spelling given
	/// in Init, such as "actionSpeedup" next to "buildinginfo".
	/// </summary>
	private Dictionary<string, CityCircleBtnPara> circleBtnPair = new Dictionary<string, CityCircleBtnPara>();
	
	/// <summary>
	/// No lock guards the null check, so the first access is expected on one thread. Later accesses
	/// return the cached object without calling Init again.
	/// </summary>
	public  static CityCircleBtnCollection Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CityCircleBtnCollection();
				if (_instance == null)
					throw new System.ArgumentException("lost of CircleBtnCollection");
				_instance.Init();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Returns the live dictionary rather than a copy, so a caller that adds or removes entries
	/// changes what every other caller sees.
	/// </summary>
	public Dictionary<string, CityCircleBtnPara> CircleBtnPair
	{
		get { return circleBtnPair; }
	}
	
	#endregion
	
	/// <summary>
	/// Each entry holds an atlas, two strings, an EventDelegate and a true flag. The EventDelegate
	/// names its handler method as a string on a target object that is read at this moment.
	/// Dictionary.Add throws on a repeated key, so this must only run on an empty table.
	/// </summary>
	private void Init()
	{
		circleBtnPair.Add("buildinginfo", new CityCircleBtnPara(AtlasType.Gui_2, "info", "id_info", new EventDelegate(UIManager.inst.publicHUD, "OnInfoBtnPressed"), true));
		circleBtnPair.Add("cityinfo", new CityCircleBtnPara(AtlasType.Gui_2, "city_info", "id_boost_list", new EventDelegate(CitadelSystem.inst, "OnCityInfoBtnPressed"), true));
		circleBtnPair.Add("buildingupgrade", new CityCircleBtnPara(AtlasType.Gui_2, "icon_building_upgrade", "id_upgrade", new EventDelegate(UIManager.inst.publicHUD, "OnUpgradeBtnPressed"), true));
		circleBtnPair.Add("blacksmith", new CityCircleBtnPara(AtlasType.Gui_2, "icon_forging", "id_blacksmith", new EventDelegate(UIManager.inst.publicHUD, "OnBlacksmithBtnPressed"), true));
		circleBtnPair.Add("gambling", new CityCircleBtnPara(AtlasType.Gui_2, "icon_storage_box", "id_armory", new EventDelegate(UIManager.inst.publicHUD, "OnGamblingBtnPressed"), true));
		circleBtnPair.Add("research", new CityCircleBtnPara(AtlasType.Gui_2, "icon_research", "id_research", new EventDelegate(UIManager.inst.publicHUD, "OnResearchBtnPressed"), true));
		circleBtnPair.Add("hospital", new CityCircleBtnPara(AtlasType.Gui_2, "icon_heal", "id_heal", new EventDelegate(UIManager.inst.publicHUD, "OnHospitalBtnPressed"), true));
		circleBtnPair.Add("buildingrally", new CityCircleBtnPara(AtlasType.Gui_2, "icon_rally", "id_rally", new EventDelegate(UIManager.inst.publicHUD, "OnRallyBtnPressed"), true));
		circleBtnPair.Add("buildingreinforce", new CityCircleBtnPara(AtlasType.Gui_2, "icon_reinforce", "id_reinforce", new EventDelegate(UIManager.inst.publicHUD, "OnReinforceBtnPressed"), true));
		circleBtnPair.Add("buildingtrade", new CityCircleBtnPara(AtlasType.Gui_2, "icon_trading", "id_market", new EventDelegate(UIManager.inst.publicHUD, "OnTradeBtnPressed"), true));
		circleBtnPair.Add("watchtower", new CityCircleBtnPara(AtlasType.Gui_2, "icon_watchtower", "id_watch", new EventDelegate(UIManager.inst.publicHUD, "OnWatchtowerBtnPressed"), true));
		circleBtnPair.Add("actionSpeedup", new CityCircleBtnPara(AtlasType.Gui_2, "icon_city_speedup", "march_speedup", new EventDelegate(CityTouchCircle.Instance, "OnSpeedUpBtnClicked"), true));
		circleBtnPair.Add("trainTroops", new CityCircleBtnPara(AtlasType.Gui_2, "icon_troop", "id_train", new EventDelegate(UIManager.inst.publicHUD, "OnTrainBtnPressed"), true));
		circleBtnPair.Add("buildTraps", new CityCircleBtnPara(AtlasType.Gui_2, "icon_defense", "id_build", new EventDelegate(UIManager.inst.publicHUD, "OnTrainBtnPressed"), true));
		// Uses the same icon and text key as trainTroops but sends the click to CitadelSystem
		// instead of the HUD.
		circleBtnPair.Add("collectTroops", new CityCircleBtnPara(AtlasType.Gui_2, "icon_troop", "id_train", new EventDelegate(CitadelSystem.inst, "OnCollectTroopsPressed"), true));
		circleBtnPair.Add("recruitLegend", new CityCircleBtnPara(AtlasType.Gui_2, "icon_hero_recruit", "id_summon_hero", new EventDelegate(CitadelSystem.inst, "OnrecruitLegendPressed"), true));
		circleBtnPair.Add("ownedLegend", new CityCircleBtnPara(AtlasType.Gui_2, "icon_hero_list", "id_hero_chamber", new EventDelegate(CitadelSystem.inst, "OnownedLegendPressed"), true));
		circleBtnPair.Add("cityBoost", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_city_boost", "id_city_buff", new EventDelegate(CitadelSystem.inst, "OnBoostBtPressed"), true));
		circleBtnPair.Add("sign", new CityCircleBtnPara(AtlasType.Gui_2, "icon_defend", "id_build", new EventDelegate(CitadelSystem.inst, "OnSignPressed"), true));
		circleBtnPair.Add("wish", new CityCircleBtnPara(AtlasType.Gui_2, "icon_wishing_well", "id_wish", new EventDelegate(CitadelSystem.inst, "OnWishPressed"), true));
		circleBtnPair.Add("dragonAttribute", new CityCircleBtnPara(AtlasType.Gui_2, "icon_dragon_stats", "id_dragon_info", new EventDelegate(CitadelSystem.inst, "OnDragonAttributePressed"), true));
		circleBtnPair.Add("dragonSkill", new CityCircleBtnPara(AtlasType.Gui_2, "icon_dragon_skills", "id_dragon_skills", new EventDelegate(CitadelSystem.inst, "OnDragonSkillPressed"), true));
		circleBtnPair.Add("dailyActivy", new CityCircleBtnPara(AtlasType.Gui_2, "icon_daily_rewards", "id_daily_activity", new EventDelegate(CitadelSystem.inst, "OnDailyActivyPressed"), true));
	}

    /// <summary>
    /// Clear has to run before Init, or the first repeated key makes Add throw. Calling this after
    /// the HUD, CitadelSystem or CityTouchCircle instance is replaced points the delegates at the
    /// new objects.
    /// </summary>
    public void Create()
    {
        circleBtnPair.Clear();
        Init();
    }
}
