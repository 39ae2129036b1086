using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A research line; its levels are TechLevelData rows.
/// </summary>
public class Tech
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "icon")]
	public string Icon;

	public int InternalID
	{
		get
		{
			return internalId;
		}
	}

	public string Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}

	public string IconPath
	{
		get
		{
			return "Texture/Research/" + Icon;
		}
	}
}
