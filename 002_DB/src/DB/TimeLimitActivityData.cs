namespace DB
{
	/// <summary>
	/// A time-limited activity as the activity manager fills it: its span in server seconds, the
	/// round now running with its score targets and the player's score in that round.
	/// </summary>
	public class TimeLimitActivityData
	{
		public class ActivityRoundData
		{
			public int ActivitySubID;
			public int startTime;
			public int endTime;
			public ActivityRewardInfo RewardInfo = new ActivityRewardInfo();
		}

		public int startTime;
		public long endTime;
		public long currentRoundScore;
		public ActivityRoundData CurrentRound = new ActivityRoundData();
	}
}
