using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A way to score in an event round.
/// </summary>
public class ActivityRequirementInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "activity_sub_id")]
	public int ActivitySubID;

	[Config(Name = "loc_description_id")]
	public string Description_LOC_ID;

	[Config(Name = "score")]
	public int Score;

	public string Description
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Description_LOC_ID);
		}
	}
}
