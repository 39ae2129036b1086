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

	/// <summary>
	/// The research tree (1 to 4) the line is shown in.
	/// </summary>
	[Config(Name = "tree")]
	public int tree;

	/// <summary>
	/// The line's sprite name in the research atlas.
	/// </summary>
	[Config(Name = "image")]
	public string Image;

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
