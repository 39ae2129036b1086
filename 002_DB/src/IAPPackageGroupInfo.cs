using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A kind of package: its type (which orders the store), name and picture.
/// </summary>
public class IAPPackageGroupInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public int type;

	[Config(Name = "loc_name_id")]
	public string name;

	[Config(Name = "graph")]
	public string graph;

	public string GraphPath
	{
		get
		{
			return "Texture/IAP/" + graph;
		}
	}
}
