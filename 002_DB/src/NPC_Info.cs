using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A non-player lord (the fallen knight…) with the user id its marches and cities carry.
/// </summary>
public class NPC_Info
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "uid")]
	public long uid;

	[Config(Name = "loc_name_id")]
	public string name;

	[Config(Name = "icon")]
	public string icon;

	[Config(Name = "para_1")]
	public string para_1;

	[Config(Name = "para_2")]
	public string para_2;

	public string LOC_Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(name);
		}
	}

	public string iconPath
	{
		get
		{
			return "Texture/NPC/" + icon;
		}
	}
}
