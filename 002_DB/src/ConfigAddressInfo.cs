using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The range of internal ids that one kind of config row uses ("benefit", "building", "item"…).
/// </summary>
public class ConfigAddressInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "min")]
	public int Min;

	[Config(Name = "max")]
	public int Max;
}
