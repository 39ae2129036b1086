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
}
