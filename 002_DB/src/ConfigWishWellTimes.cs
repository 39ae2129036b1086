/*
 * Loads wish well times rows sorted by ascending price, treating the nth cheapest row as the nth
 * wish. It serves each row's boost and the price of the next wish, clamping counts into the list's
 * range.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class WishWellTimesData
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "price")]
	public int Price;

	[Config(Name = "boost")]
	public double Boost;
}

public class ConfigWishWellTimes
{
	private List<WishWellTimesData> m_WishWellTimesDataList = null;

	public ConfigWishWellTimes()
	{
	}

	public void BuildDB(object result)
	{
        ConfigParse configParse = new ConfigParse();
        configParse.Parse(result as Hashtable, out m_WishWellTimesDataList);

        m_WishWellTimesDataList.Sort(Compare);
	}

	private static int Compare(WishWellTimesData x, WishWellTimesData y)
	{
		// Sorts ascending by price through subtraction.
		return x.Price - y.Price;
	}

	private WishWellTimesData GetWishWellTimesDataByTimes(int times)
	{
		// Counts below 1 map to the first row, and counts past the end map to the last.
		times = Math.Min(Math.Max(1, times), m_WishWellTimesDataList.Count);

		return m_WishWellTimesDataList[times - 1];
	}

	/// <summary>
	/// Zero wishes gives a boost of 0 without a lookup; otherwise the row at that count is used.
	/// </summary>
	public double GetBoostValue(int times)
	{
		if (times == 0)
		{
			return 0;
		}

		return GetWishWellTimesDataByTimes(times).Boost;
	}

	/// <summary>
	/// Returns the price of the next wish: after 2 wishes it reads row 3, and past the end the last
	/// price repeats.
	/// </summary>
	public int GetPriceValue(int times)
	{
		return GetWishWellTimesDataByTimes(times + 1).Price;
	}
}
