using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A kind of map tile ("farm_kingdom_1"…) and how fast it is gathered.
/// </summary>
public class Tile_StatisticsInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "gathering_rate")]
	public double Gathering_Rate;
}
