using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One alliance level: the experience that reaches it and its benefits.
/// </summary>
public class Alliance_LevelInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "level")]
	public int Alliance_Level;

	[Config(Name = "exp")]
	public int Experience;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefit;
}
