/*
 * Parses the VIP level config table through BuildDB and works out which level a point total
 * reaches, scanning every row on each call.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigVIP_Level
{
	private Dictionary<string, VIP_Level_Info> datas;
	private Dictionary<int, VIP_Level_Info> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<VIP_Level_Info, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Every level, lowest first.
	/// </summary>
	public List<VIP_Level_Info> GetLevels()
	{
		List<VIP_Level_Info> levels = new List<VIP_Level_Info>(dicByUniqueId.Values);
		levels.Sort((a, b) => a.Level.CompareTo(b.Level));
		return levels;
	}

	/// <summary>
	/// The highest level these points reach; the lowest level below every row.
	/// </summary>
	public VIP_Level_Info VIPInfoForPoints(int points)
	{
		VIP_Level_Info result = null;
		VIP_Level_Info lowest = null;
		foreach (VIP_Level_Info info in dicByUniqueId.Values)
		{
			if (lowest == null || info.Level < lowest.Level)
			{
				lowest = info;
			}
			// Example: with rows for level 1 at 0 points, level 2 at 100 and level 3 at 500, a
			// total of 250 gives level 2. A total below every threshold falls back to the lowest
			// level. The result is null only when the table is empty.
			if (info.Points <= points && (result == null || info.Level > result.Level))
			{
				result = info;
			}
		}
		return result ?? lowest;
	}
}
