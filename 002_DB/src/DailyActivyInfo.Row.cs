/// <summary>
/// One daily activity, a row of the daily activity table that ConfigDailyActivy
/// (DailyActivyInfo.cs) reads by internal id.
/// </summary>
public class DailyActivyInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
}
