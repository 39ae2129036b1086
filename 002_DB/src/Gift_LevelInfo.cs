using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One alliance gift level and the gift points that reach it.
/// </summary>
public class Gift_LevelInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "total_gift_value")]
	public int Total_Gift_Value;
}
