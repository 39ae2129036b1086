using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// A city's resources as the server last counted them, a table of resource name to amount.
	/// </summary>
	public class CityResourceInfo
	{
		/// <summary>
		/// The order is fixed: callers index arrays by it (0 food, 1 wood, 2 ore, 3 silver).
		/// </summary>
		public enum ResourceType
		{
			FOOD = 0,
			WOOD = 1,
			ORE = 2,
			SILVER = 3,
		}

		public static readonly string[] RESOURCE_KEYS = { "food", "wood", "ore", "silver" };

		long[] _amounts = new long[RESOURCE_KEYS.Length];

		public long GetCurrentResource(ResourceType type)
		{
			return _amounts[(int)type];
		}

		/// <summary>
		/// Only the resources present in the table change; returns true when one did.
		/// </summary>
		public bool Decode(object orgData)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			for (int i = 0; i < RESOURCE_KEYS.Length; i++)
				ret |= DatabaseTools.UpdateData(data, RESOURCE_KEYS[i], ref _amounts[i]);
			return ret;
		}
	}
}
