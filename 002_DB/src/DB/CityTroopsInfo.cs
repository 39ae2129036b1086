using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Troop counts of a city keyed by unit id, as a table of unit id to count.
	/// </summary>
	public class CityTroopsInfo
	{
		public Dictionary<string, int> troops = new Dictionary<string, int>();

		public long totalTroopsCount
		{
			get
			{
				long total = 0;
				foreach (int count in troops.Values)
					total += count;
				return total;
			}
		}

		public int GetTroopsCount(string unitId)
		{
			int count;
			troops.TryGetValue(unitId, out count);
			return count;
		}

		/// <summary>
		/// Replaces the counts with the ones in the table; returns false when there is no table.
		/// </summary>
		public bool Decode(object orgData)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			troops.Clear();
			foreach (DictionaryEntry entry in data)
			{
				int count = 0;
				if (entry.Value != null && int.TryParse(entry.Value.ToString(), out count))
					troops[entry.Key.ToString()] = count;
			}
			return true;
		}
	}
}
