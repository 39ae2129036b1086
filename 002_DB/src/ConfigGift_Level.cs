using System.Collections;
using System.Collections.Generic;

public class ConfigGift_Level
{
	private Dictionary<string, Gift_LevelInfo> datas;
	private Dictionary<int, Gift_LevelInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<Gift_LevelInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// A level's row; null for a level the table lacks.
	/// </summary>
	public Gift_LevelInfo GetDataByLevel(int level)
	{
		foreach (Gift_LevelInfo info in dicByUniqueId.Values)
		{
			if (info.Level == level)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Highest level whose total these points reach; 1 below every row.
	/// </summary>
	public int GetLevelByPoints(int points)
	{
		int level = 1;
		foreach (Gift_LevelInfo info in dicByUniqueId.Values)
		{
			if (info.Total_Gift_Value <= points && info.Level > level)
			{
				level = info.Level;
			}
		}
		return level;
	}
}
