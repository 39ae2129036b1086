using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One unit (troop or trap) of a class and tier, id "class_tN" like "cavalry_t9": its costs, times, stats and the building that trains it.
/// </summary>
public class Unit_StatisticsInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public string Type;

	[Config(Name = "from_building")]
	public string FromBuildingType;

	[Config(Name = "class")]
	public string Troop_Class_ID;

	[Config(Name = "tier")]
	public int Troop_Tier;

	[Config(Name = "priority")]
	public int Priority;

	[Config(Name = "loc_name_id")]
	public string Troop_Name_LOC_ID;

	[Config(Name = "icon")]
	public string Troop_ICON;

	[Config(Name = "troop_image")]
	public string Troop_IMAGE;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "anim_path")]
	public string Puppet2DAnimPath;

	[Config(Name = "class_description")]
	public string Troop_Class_DES_LOC;

	[Config(Name = "class_icon")]
	public string Troop_Class_ICON_PATH;

	[Config(Name = "power")]
	public int Power;

	[Config(Name = "load")]
	public int GatherCapacity;

	[Config(Name = "speed")]
	public float Speed;

	[Config(Name = "upkeep")]
	public double Upkeep;

	[Config(Name = "train_time")]
	public int Training_Time;

	[Config(Name = "heal_time")]
	public float Heal_Time;

	[Config(Name = "food")]
	public int Food;

	[Config(Name = "wood")]
	public int Wood;

	[Config(Name = "ore")]
	public int Ore;

	[Config(Name = "silver")]
	public int Silver;

	[Config(Name = "heal_food")]
	public int Heal_Food_Benifit;

	[Config(Name = "heal_wood")]
	public int Heal_Wood_Benifit;

	[Config(Name = "heal_ore")]
	public int Heal_Ore_Benifit;

	[Config(Name = "heal_silver")]
	public int Heal_Silver_Benifit;

	[Config(Name = "attack_level")]
	public int Attack_Level;

	[Config(Name = "defense_level")]
	public int Defense_Level;

	[Config(Name = "health_level")]
	public int Health_Level;

	[Config(Name = "speed_level")]
	public int Speed_Level;

	[Config(Name = "attack_type")]
	public string AttackType;

	[Config(Name = "defense_type")]
	public string DefenseType;

	[Config(Name = "strength_1")]
	public string Strength_1;

	[Config(Name = "strength_2")]
	public string Strength_2;

	[Config(Name = "weakness_1")]
	public string Weakness_1;

	[Config(Name = "weakness_2")]
	public string Weakness_2;

	[Config(Name = "requirement_id_1")]
	public string Requirement_ID_1;

	[Config(Name = "requirement_value_1")]
	public int Requirement_Value_1;

	[Config(Name = "requirement_id_2")]
	public string Requirement_ID_2;

	[Config(Name = "requirement_value_2")]
	public int Requirement_Value_2;

	public const string TRAP_BUILDING_TYPE = "fortress";

	/// <summary>
	/// Calculation that the training time goes through: traps build at the fortress.
	/// </summary>
	public string TRAIN_TIME_CAL_KEY
	{
		get
		{
			return FromBuildingType == TRAP_BUILDING_TYPE ? "calc_trap_build_time" : "calc_training_time";
		}
	}

	public string HEAL_TIME_CAL_LEY
	{
		get
		{
			return "calc_healing_time";
		}
	}

	/// <summary>
	/// The class as TroopType; invalid for a class that it does not name.
	/// </summary>
	public TroopType GetUnitType()
	{
		object type;
		if (System.Enum.TryParse(typeof(TroopType), Troop_Class_ID, true, out type))
		{
			return (TroopType)type;
		}
		return TroopType.invalid;
	}

	public int GetUnitTypeIndex()
	{
		return (int)GetUnitType();
	}

	public float BenefitCostFood(int count)
	{
		return BenefitCost(Food, count);
	}

	public float BenefitCostWood(int count)
	{
		return BenefitCost(Wood, count);
	}

	public float BenefitCostOre(int count)
	{
		return BenefitCost(Ore, count);
	}

	public float BenefitCostSilver(int count)
	{
		return BenefitCost(Silver, count);
	}

	/// <summary>
	/// How many units one training may hold, from the player's training capacity benefits.
	/// </summary>
	public int GetTrainLimit()
	{
		return ConfigManager.inst.DB_BenefitCalc.GetFinalData(0, "calc_training_capacity");
	}

	/// <summary>
	/// How many traps the city may hold, from the player's trap capacity benefits.
	/// </summary>
	public int GetTapBuildCapacity()
	{
		return ConfigManager.inst.DB_BenefitCalc.GetFinalData(0, "calc_trap_capacity");
	}

	private float BenefitCost(int cost, int count)
	{
		return ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)cost * count, "calc_training_cost");
	}
}
