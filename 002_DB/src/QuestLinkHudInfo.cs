using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Where a quest's "go" button leads: the link that LinkerHub follows.
/// </summary>
public class QuestLinkHudInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "param")]
	public string Param;
}
