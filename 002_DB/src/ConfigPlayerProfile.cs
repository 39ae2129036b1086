/*
 * Parses the player profile config table through BuildDB and gathers its rows by category on
 * request.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigPlayerProfile
{
	private Dictionary<string, ConfigPlayerProfileInfo> datas;
	private Dictionary<int, ConfigPlayerProfileInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ConfigPlayerProfileInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// A new list of a group's lines, which the caller may sort.
	/// </summary>
	public List<ConfigPlayerProfileInfo> GetPlayerProfileInfoByCategory(string category)
	{
		List<ConfigPlayerProfileInfo> list = new List<ConfigPlayerProfileInfo>();
		// Scans every row on each call with an exact, case-sensitive string comparison; a category
		// that matches nothing yields an empty list, never null.
		foreach (ConfigPlayerProfileInfo info in dicByUniqueId.Values)
		{
			if (info.category == category)
			{
				list.Add(info);
			}
		}
		return list;
	}
}
