using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An alliance building (fortress, resource building…): its durability and the alliance level it needs.
/// </summary>
public class AllianceBuildingStaticInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public int Type;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "max_durability")]
	public int MaxDurability;

	[Config(Name = "req_alliance_level")]
	public int ReqAllianceLev;

	[Config(Name = "priority")]
	public int Priority;

	public string LocalName
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}
}
