using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A tier of alliance research: how much one donation takes of each resource and what it gives
/// (alliance fund, honor, experience, donation points).
/// </summary>
public class AllianceTechTier
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "donate_food")]
	public int Donate_Food_Value;

	[Config(Name = "donate_wood")]
	public int Donate_Wood_Value;

	[Config(Name = "donate_ore")]
	public int Donate_Ore_Value;

	[Config(Name = "donate_silver")]
	public int Donate_Silver_Value;

	[Config(Name = "donate_gold")]
	public int Donate_Gold_Value;

	[Config(Name = "reward_fund")]
	public int Reward_Fund_Value;

	[Config(Name = "reward_honor")]
	public int Reward_Honor_Value;

	[Config(Name = "reward_exp")]
	public int Reward_EXP_Value;

	[Config(Name = "reward_donation")]
	public int Reward_Donation_Value;
}
