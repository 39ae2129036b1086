using System.Collections;
using System.Collections.Generic;
using PVE;

namespace DB
{
	/// <summary>
	/// The troops of a march keyed by unit id, from a table of unit id to count.
	/// </summary>
	public class TroopsInfo
	{
		public Dictionary<string, Unit> troops = new Dictionary<string, Unit>();
		public int totalCount;

		/// <summary>
		/// Replaces the troops with the ones in the table; returns false when there is no table.
		/// </summary>
		public bool Decode(object orgData)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			troops.Clear();
			totalCount = 0;
			foreach (DictionaryEntry entry in data)
			{
				int count = 0;
				if (entry.Value == null || !int.TryParse(entry.Value.ToString(), out count))
					continue;
				troops[entry.Key.ToString()] = new Unit(entry.Key.ToString(), count);
				totalCount += count;
			}
			return true;
		}

		public string ShowInfo()
		{
			string str = "total " + totalCount;
			foreach (KeyValuePair<string, Unit> pair in troops)
				str += "\n\t" + pair.Key + ": " + pair.Value.Count;
			return str;
		}
	}
}
