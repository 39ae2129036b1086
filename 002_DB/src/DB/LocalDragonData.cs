namespace DB
{
	/// <summary>
	/// Names of what a dragon skill bar is used for, as the skill groups and the server's skill
	/// bars name them.
	/// </summary>
	public class LocalDragonData
	{
		public static class Usability
		{
			public const string attack = "attack";
			public const string defend = "defend";
			public const string gather = "gather";
			public const string attack_monster = "attack_monster";
		}
	}
}
