using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A group of items that a purchase gives.
/// </summary>
public class IAPRewardInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
