/*
 * Loads wish well rows into a list sorted by level, so the row for level n sits at index n - 1,
 * and returns the row for a level clamped into range.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class WishWellData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "wood")]
	public int Wood;

	[Config(Name = "food")]
	public int Food;

	[Config(Name = "ore")]
	public int Ore;

	[Config(Name = "silver")]
	public int Silver;

    [Config(Name = "steel")]
    public int Steel;

    [Config(Name = "free_gem")]
	public int FreeGem;

    [Config(Name = "critical_2")]
    public double Critical2;
    [Config(Name = "critical_5")]
    public double Critical5;
    [Config(Name = "critical_10")]
    public double Critical10;
}

public class ConfigWishWell
{
	private List<WishWellData> m_WishWellDataList = null;

	public ConfigWishWell()
	{
	}

	public void BuildDB(object result)
	{
        ConfigParse configParse = new ConfigParse();
        // This ConfigParse overload yields a plain list instead of keyed tables.
        configParse.Parse(result as Hashtable, out m_WishWellDataList);

        m_WishWellDataList.Sort(Compare);
	}

	/// <summary>
	/// Sorts ascending by level through subtraction.
	/// </summary>
	private static int Compare(WishWellData x, WishWellData y)
	{
		return x.Level - y.Level;
	}

	/// <summary>
	/// Clamps the level to between 1 and Count; with 10 rows, level 0 returns row 1 and level 15
	/// returns row 10. The index mapping assumes the levels run 1, 2, 3 without gaps.
	/// </summary>
	public WishWellData GetWishWellDataByLevel(int level)
	{
		level = Math.Min(Math.Max(1, level), m_WishWellDataList.Count);

		return m_WishWellDataList[level - 1];
	}

	public int GetLevelCount()
	{
		return m_WishWellDataList.Count;
	}
}
