/// <summary>
/// The lord's experience given as a quest reward (key "exp"),
/// shown with the texture of that name.
/// </summary>
public class ExperienceReward : QuestReward
{
	public const string KEY = "exp";

	public ExperienceReward(long value)
		: base(KEY, value)
	{
	}

	public override string GetRewardIconName()
	{
		return TEXTURE_FOLDER + KEY;
	}
}
