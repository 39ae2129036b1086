/*
 * Maps one reward row onto fields through Config column names: the round the row belongs to, a
 * rank range and up to six reward slots.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The items that a rank range of an event round wins (round 0: the whole event).
/// </summary>
public class ActivityRankRewardInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "activity_sub_id")]
	public int ActivitySubID;

	/// <summary>
	/// RankMin and RankMax hold the two ends of the rank range this row pays, as read from their
	/// columns.
	/// </summary>
	[Config(Name = "rank_min")]
	public int RankMin;

	[Config(Name = "rank_max")]
	public int RankMax;

	/// <summary>
	/// Each ItemRewardID_n pairs with the ItemRewardValue_n of the same suffix, an item and its
	/// amount; the six slots are separate fields rather than an array, so code that reads them
	/// names each one.
	/// </summary>
	[Config(Name = "item_reward_id_1")]
	public int ItemRewardID_1;

	[Config(Name = "item_reward_value_1")]
	public int ItemRewardValue_1;

	[Config(Name = "item_reward_id_2")]
	public int ItemRewardID_2;

	[Config(Name = "item_reward_value_2")]
	public int ItemRewardValue_2;

	[Config(Name = "item_reward_id_3")]
	public int ItemRewardID_3;

	[Config(Name = "item_reward_value_3")]
	public int ItemRewardValue_3;

	[Config(Name = "item_reward_id_4")]
	public int ItemRewardID_4;

	[Config(Name = "item_reward_value_4")]
	public int ItemRewardValue_4;

	[Config(Name = "item_reward_id_5")]
	public int ItemRewardID_5;

	[Config(Name = "item_reward_value_5")]
	public int ItemRewardValue_5;

	[Config(Name = "item_reward_id_6")]
	public int ItemRewardID_6;

	[Config(Name = "item_reward_value_6")]
	public int ItemRewardValue_6;
}
