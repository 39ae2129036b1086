/// <summary>
/// Keys of the request and reply tables that the watchtower sends and reads, each spelled as the
/// server names it.
/// </summary>
public static class NetWorkConstDefine
{
	public const string uid = "uid";
	public const string uids = "uids";
	public const string city_id = "city_id";
	public const string opp_uid = "opp_uid";
	public const string entity_id = "entity_id";
	public const string type = "type";
	public const string name = "name";
	public const string alliance = "alliance";
	public const string acronym = "acronym";
	public const string symbol_code = "symbol_code";
}
