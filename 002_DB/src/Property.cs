using DB;

/// <summary>
/// The property (benefit) ids and what they do to a value. An id here is a prefix: the benefit
/// records carry it with PERCENT ("prop_infantry_load_percent") or VALUE
/// ("prop_infantry_load_value"). Bonuses are the current player's local benefit totals, which
/// already sum every source (buildings, hero, research, vip, equipment, alliance); they are not
/// split by owner or condition, so every owner and condition of the player sees the same totals.
/// </summary>
public static class Property
{
	public const string PERCENT = "_percent";
	public const string VALUE = "_value";

	public const string XP_BONUS = "prop_xp_bonus";
	public const string SPEEDUP_TIME = "prop_speedup_time";

	public const string HERO_HEALTH = "prop_hero_health";
	public const string HERO_ATTACK = "prop_hero_attack";
	public const string HERO_DEFENSE = "prop_hero_defense";

	public const string FOOD_GENERATION = "prop_food_generation";
	public const string WOOD_GENERATION = "prop_wood_generation";
	public const string ORE_GENERATION = "prop_ore_generation";
	public const string SILVER_GENERATION = "prop_silver_generation";
	public const string CONSTRUCTION_TIME = "prop_construction_time";
	public const string RESEARCH_TIME = "prop_research_time";

	public const string INFANTRY_HEALTH = "prop_infantry_health";
	public const string INFANTRY_ATTACK = "prop_infantry_attack";
	public const string INFANTRY_DEFENSE = "prop_infantry_defense";
	public const string INFANTRY_UPKEEP = "prop_infantry_upkeep";
	public const string INFANTRY_LOAD = "prop_infantry_load";

	public const string CAVALRY_HEALTH = "prop_cavalry_health";
	public const string CAVALRY_ATTACK = "prop_cavalry_attack";
	public const string CAVALRY_DEFENSE = "prop_cavalry_defense";
	public const string CAVALRY_UPKEEP = "prop_cavalry_upkeep";
	public const string CAVALRY_LOAD = "prop_cavalry_load";

	public const string RANGED_HEALTH = "prop_ranged_health";
	public const string RANGED_ATTACK = "prop_ranged_attack";
	public const string RANGED_DEFENSE = "prop_ranged_defense";
	public const string RANGED_UPKEEP = "prop_ranged_upkeep";
	public const string RANGED_LOAD = "prop_ranged_load";

	public const string ARTYCLOSE_HEALTH = "prop_artyclose_health";
	public const string ARTYCLOSE_ATTACK = "prop_artyclose_attack";
	public const string ARTYCLOSE_DEFENSE = "prop_artyclose_defense";
	public const string ARTYCLOSE_UPKEEP = "prop_artyclose_upkeep";
	public const string ARTYCLOSE_LOAD = "prop_artyclose_load";

	public const string ARTYFAR_HEALTH = "prop_artyfar_health";
	public const string ARTYFAR_ATTACK = "prop_artyfar_attack";
	public const string ARTYFAR_DEFENSE = "prop_artyfar_defense";
	public const string ARTYFAR_UPKEEP = "prop_artyfar_upkeep";
	public const string ARTYFAR_LOAD = "prop_artyfar_load";

	/// <summary>
	/// The value with the property's bonuses: base × (1 + the PERCENT bonus) + the VALUE bonus.
	/// For example a load of 100 with +20% and +5 gives 125.
	/// </summary>
	public static float EffectiveValue(float baseValue, string propertyId, long ownerId = 0, Effect.ConditionType condition = Effect.ConditionType.all)
	{
		float percent = EffectiveBonus(propertyId + PERCENT, ownerId, condition);
		float value = EffectiveBonus(propertyId + VALUE, ownerId, condition);
		return baseValue * (1 + percent) + value;
	}

	/// <summary>
	/// The bonus one full benefit id gives (a fraction for a PERCENT id, an amount for a VALUE id);
	/// 0 when the player has none.
	/// </summary>
	public static float EffectiveBonus(string benefitId, long ownerId = 0, Effect.ConditionType condition = Effect.ConditionType.all)
	{
		return DBManager.inst.DB_Local_Benefit.Get(benefitId).total;
	}
}
