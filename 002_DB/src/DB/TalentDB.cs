namespace DB
{
	/// <summary>
	/// The player's talents as rows keyed by "talent_id".
	/// </summary>
	public class TalentDB : RawRowsDB
	{
		public TalentDB()
			: base("talent_id")
		{
		}
	}
}
