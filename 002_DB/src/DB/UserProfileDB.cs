namespace DB
{
	/// <summary>
	/// Player profiles as rows keyed by "uid".
	/// </summary>
	public class UserProfileDB : RawRowsDB
	{
		public UserProfileDB()
			: base("uid")
		{
		}
	}
}
