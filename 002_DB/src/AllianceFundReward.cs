/// <summary>
/// The alliance's fund given as a quest reward (key "alliance_fund"),
/// shown with the texture of that name.
/// </summary>
public class AllianceFundReward : QuestReward
{
	public const string KEY = "alliance_fund";

	public AllianceFundReward(long value)
		: base(KEY, value)
	{
	}

	public override string GetRewardIconName()
	{
		return TEXTURE_FOLDER + KEY;
	}
}
