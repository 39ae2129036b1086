namespace DB
{
	/// <summary>
	/// Type of DBManager.tester, a debug hook that Init leaves unset.
	/// </summary>
	public class Test_Database
	{
	}
}
