using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A toast message by id ("toast_alliance_join"…).
/// </summary>
public class ToastData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public string Type;

	[Config(Name = "loc_id")]
	public string Content_LOC_ID;

	[Config(Name = "icon")]
	public string Icon;

	[Config(Name = "duration")]
	public float Duration;
}
