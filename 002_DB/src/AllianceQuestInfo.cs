using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An alliance quest.
/// </summary>
public class AllianceQuestInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "duration")]
	public int Duration;
}
