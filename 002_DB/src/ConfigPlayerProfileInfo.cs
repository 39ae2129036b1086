using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A line of the player profile's stats: its group, place and name; ID is the key of its value in the server's reply.
/// </summary>
public class ConfigPlayerProfileInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "category")]
	public string category;

	[Config(Name = "order")]
	public int oder;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "display_content")]
	public string DisplayContent;

	public string Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}
}
