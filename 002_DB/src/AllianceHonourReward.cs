/// <summary>
/// The player's alliance honour given as a quest reward (key "alliance_honour"),
/// shown with the texture of that name.
/// </summary>
public class AllianceHonourReward : QuestReward
{
	public const string KEY = "alliance_honour";

	public AllianceHonourReward(long value)
		: base(KEY, value)
	{
	}

	public override string GetRewardIconName()
	{
		return TEXTURE_FOLDER + KEY;
	}
}
