/// <summary>
/// The alliance's experience given as a quest reward (key "alliance_xp"),
/// shown with the texture of that name.
/// </summary>
public class AllianceXPReward : QuestReward
{
	public const string KEY = "alliance_xp";

	public AllianceXPReward(long value)
		: base(KEY, value)
	{
	}

	public override string GetRewardIconName()
	{
		return TEXTURE_FOLDER + KEY;
	}
}
