using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One VIP level: the VIP points that reach it and its benefits.
/// </summary>
public class VIP_Level_Info
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "points")]
	public int Points;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits Benefits;

	private List<Effect> effects;

	/// <summary>
	/// The level's benefits as VIP effects, made once.
	/// </summary>
	public List<Effect> Effects
	{
		get
		{
			if (effects == null)
			{
				effects = new List<Effect>();
				foreach (Benefits.BenefitValuePair pair in Benefits.GetBenefitsPairs())
				{
					effects.Add(new Effect(pair.internalID, pair.value, Effect.SourceType.VIP, internalId));
				}
			}
			return effects;
		}
	}
}
