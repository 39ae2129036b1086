using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What a place in the alliance's donation rank gives.
/// </summary>
public class ADRInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "rank")]
	public int Rank;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
