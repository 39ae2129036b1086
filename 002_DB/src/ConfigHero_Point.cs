using System.Collections;
using System.Collections.Generic;

public class ConfigHero_Point
{
	private Dictionary<string, HeroPointData> datas;
	private Dictionary<int, HeroPointData> dicByUniqueId;
	private Dictionary<int, HeroPointData> byLevel = new Dictionary<int, HeroPointData>();
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<HeroPointData, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		byLevel = new Dictionary<int, HeroPointData>();
		foreach (HeroPointData data in dicByUniqueId.Values)
		{
			byLevel[data.Level] = data;
		}
	}

	public HeroPointData GetHeroPointData(string id)
	{
		HeroPointData data = null;
		datas.TryGetValue(id, out data);
		return data;
	}

	/// <summary>
	/// A level's row; null for a level the table lacks.
	/// </summary>
	public HeroPointData this[int level]
	{
		get
		{
			HeroPointData data = null;
			byLevel.TryGetValue(level, out data);
			return data;
		}
	}

	/// <summary>
	/// Highest level in the table; 0 when it is empty.
	/// </summary>
	public int MaxLevel
	{
		get
		{
			int max = 0;
			foreach (int level in byLevel.Keys)
			{
				max = System.Math.Max(max, level);
			}
			return max;
		}
	}

	/// <summary>
	/// Highest level whose required experience this total reaches; 1 below every row.
	/// </summary>
	public int LevelForXP(int experience)
	{
		int result = 1;
		foreach (HeroPointData data in byLevel.Values)
		{
			if (data.ExperienceRequired <= experience && data.Level > result)
			{
				result = data.Level;
			}
		}
		return result;
	}
}
