/*
 * A research level's config row, its columns named by the Config attributes. TechLevel wraps it:
 * the four costs become Costs, Requirements yields the required building and tech ids, and
 * Benefits yields research effects.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One level of a research line: cost, time, requirements and benefits.
/// </summary>
public class TechLevelData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	/// <summary>
	/// Key into DB_Techs.Techs; TechLevel.Tech returns null when the line is missing there.
	/// </summary>
	[Config(Name = "tech_id")]
	public int Tech_InternalID;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "research_time")]
	public int Research_Time;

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

	[Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
	public Requirements Requirements;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits Benefits;

	public int InternalID
	{
		get
		{
			return internalId;
		}
	}
}
