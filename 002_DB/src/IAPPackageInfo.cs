using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A package on sale: the product paid for, its gold, discount, how many times it sells, and the reward groups it gives (the alliance's only to a member).
/// </summary>
public class IAPPackageInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "pay_id")]
	public string pay_id;

	[Config(Name = "group_id")]
	public int group_id;

	[Config(Name = "gold")]
	public int gold;

	[Config(Name = "discount")]
	public int discount;

	[Config(Name = "times")]
	public int times;

	[Config(Name = "reward_group_id")]
	public int reward_group_id;

	[Config(Name = "alliance_reward_group")]
	public int alliance_reward_group;
}
