namespace DB
{
	/// <summary>
	/// Table slot for the time-limited activities. DBManager creates it; the current activity
	/// itself (TimeLimitActivityData) is kept by the activity manager, so no payload key feeds it.
	/// </summary>
	public class ActivityDB
	{
	}
}
