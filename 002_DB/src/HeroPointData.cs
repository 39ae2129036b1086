using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One lord level: the experience that reaches it and what it gives.
/// </summary>
public class HeroPointData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "exp")]
	public int ExperienceRequired;

	[Config(Name = "power")]
	public int Power;

	[Config(Name = "skill_points")]
	public int SkillPoints;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
