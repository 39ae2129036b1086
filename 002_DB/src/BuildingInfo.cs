/*
 * Maps one row of the building table onto typed fields through the Config column names, from cost
 * and timing to benefits, requirements and production; Building_Type is a read-only alias of Type.
 * Several fields are named differently from their columns, such as Building_Lvl for level and
 * Destrotyed for destroyed, so a search by column name must go through the attributes.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One level of one building kind: id "farm_3" is the farm's level 3, with its cost, build time, benefits and the buildings it needs (Requirement_ID_n holds a building's internal id).
/// </summary>
public class BuildingInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public string Type;

	[Config(Name = "level")]
	public int Building_Lvl;

	[Config(Name = "loc_id")]
	public string Building_LOC_ID;

	[Config(Name = "image")]
	public string Building_ImagePath;

	[Config(Name = "city_zone")]
	public string City_Zone;

	[Config(Name = "build_time")]
	public int Build_Time;

	[Config(Name = "food")]
	public int Food;

	[Config(Name = "wood")]
	public int Wood;

	[Config(Name = "ore")]
	public int Ore;

	[Config(Name = "silver")]
	public int Silver;

	[Config(Name = "power")]
	public int Power;

	[Config(Name = "hero_xp")]
	public int Hero_XP;

	[Config(Name = "destroyed")]
	public int Destrotyed;

	/// <summary>
	/// Benefits come in three numbered triples: Benefit_ID_n names the benefit, Benefit_Value_n
	/// holds a double amount, and Benefit_Display_n is read as a bool from its column.
	/// </summary>
	[Config(Name = "benefit_id_1")]
	public string Benefit_ID_1;

	[Config(Name = "benefit_value_1")]
	public double Benefit_Value_1;

	[Config(Name = "benefit_display_1")]
	public bool Benefit_Display_1;

	[Config(Name = "benefit_id_2")]
	public string Benefit_ID_2;

	[Config(Name = "benefit_value_2")]
	public double Benefit_Value_2;

	[Config(Name = "benefit_display_2")]
	public bool Benefit_Display_2;

	[Config(Name = "benefit_id_3")]
	public string Benefit_ID_3;

	[Config(Name = "benefit_value_3")]
	public double Benefit_Value_3;

	[Config(Name = "benefit_display_3")]
	public bool Benefit_Display_3;

	[Config(Name = "requirement_id_1")]
	public string Requirement_ID_1;

	/// <summary>
	/// Each Requirement_Value_n goes with the Requirement_ID_n of the same suffix.
	/// </summary>
	[Config(Name = "requirement_value_1")]
	public int Requirement_Value_1;

	[Config(Name = "requirement_id_2")]
	public string Requirement_ID_2;

	[Config(Name = "requirement_value_2")]
	public int Requirement_Value_2;

	[Config(Name = "requirement_id_3")]
	public string Requirement_ID_3;

	[Config(Name = "requirement_value_3")]
	public int Requirement_Value_3;

	[Config(Name = "requirement_id_4")]
	public string Requirement_ID_4;

	[Config(Name = "requirement_value_4")]
	public int Requirement_Value_4;

	/// <summary>
	/// GenerateInHour and Storage are doubles, unlike the int columns around them, so fractional
	/// values survive parsing.
	/// </summary>
	[Config(Name = "generate_in_hour")]
	public double GenerateInHour;

	[Config(Name = "storage")]
	public double Storage;

	[Config(Name = "collection_min")]
	public int CollectionMin;

	[Config(Name = "speedup_gold")]
	public int SpeedupGold;

	/// <summary>
	/// The building's kind, as Type ("farm", "stronghold"…).
	/// </summary>
	public string Building_Type
	{
		get
		{
			return Type;
		}
	}
}
