using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A kind of alliance gift and the gift points it gives.
/// </summary>
public class Gift_TypeInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "gift_points")]
	public int Gift_Points;
}
