/*
 * Keeps the hospital's wounded troops per unit, rebuilt from a server table and summed on demand.
 * Decode is the only writer here: it empties the dictionary and refills it, so no entry outlives a
 * successful decode.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Wounded troops in the hospital keyed by unit id; each entry is a table of "total" (wounded)
	/// and "healing" (being healed).
	/// </summary>
	public class CityHealingTroopsInfo
	{
		public struct Params
		{
			public const string TOTAL = "total";
			public const string HEALING = "healing";
		}

		public class HealingTroop
		{
			public long totalCount;
			public long healingCount;
		}

		public Dictionary<string, HealingTroop> healingTroops = new Dictionary<string, HealingTroop>();

		public long totalTroopsCount
		{
			get
			{
				// Sums every unit's total, e.g. totals 5 and 3 give 8.
				long total = 0;
				foreach (HealingTroop troop in healingTroops.Values)
					total += troop.totalCount;
				return total;
			}
		}

		/// <summary>
		/// A unit with no row returns 0, the same as a unit with no wounded.
		/// </summary>
		public long GetTotalCount(string unitId)
		{
			HealingTroop troop;
			if (healingTroops.TryGetValue(unitId, out troop))
				return troop.totalCount;
			return 0;
		}

		public bool Decode(object orgData)
		{
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			healingTroops.Clear();
			foreach (DictionaryEntry entry in data)
			{
				Hashtable row = entry.Value as Hashtable;
				if (row == null)
					continue;
				// Each troop starts at zero, so a row without "total" or "healing" reads as 0 for
				// that count.
				HealingTroop troop = new HealingTroop();
				DatabaseTools.UpdateData(row, Params.TOTAL, ref troop.totalCount);
				DatabaseTools.UpdateData(row, Params.HEALING, ref troop.healingCount);
				healingTroops[entry.Key.ToString()] = troop;
			}
			return true;
		}
	}
}
