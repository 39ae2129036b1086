/*
 * Decodes one city row into scalar fields and nested resource, troop, hospital and building
 * records, and notes when the city's map location moves. Decode applies the parse and update time
 * checks, merges each key that is present, lets each nested object decode its own sub-table, and
 * reports whether anything was applied. GetCityId reads the id from a raw row without decoding it.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// One city: its owner, place on the kingdom map ("location" as k, x, y), resources, troops,
	/// hospital, wall defense and the levels of its key buildings.
	/// </summary>
	public class CityData : BaseData
	{
		public struct Params
		{
			public const string KEY = "city";
			public const string CITY_ID = "city_id";
			public const string UID = "uid";
			public const string NAME = "name";
			public const string LOCATION = "location";
			public const string LEVEL = "level";
			public const string MARCH_SLOT = "march_slot";
			public const string PEACE_SHIELD_JOB_ID = "peace_shield_job_id";
			public const string RESOURCES = "resources";
			public const string TROOPS = "troops";
			public const string TOTAL_TROOPS = "total_troops";
			public const string HOSPITAL = "hospital";
			public const string BUILDINGS = "buildings";
			public const string IN_FORTRESS_ID = "in_fortress_id";
			public const string CLEAR_AWAY = "clear_away";
			public const string DEFENSE_VALUE = "defense_value";
			public const string LAST_DEFENSE_TIME = "last_defense_time";
			public const string OUTFIRE_TIME = "outfire_time";
		}

		/// <summary>
		/// Levels of the buildings other systems ask about, from the "buildings" table.
		/// </summary>
		public class Buildings
		{
			public int level_stronghold;
			public int level_embassy;

			public bool Decode(object orgData)
			{
				// A missing or non-table value leaves both levels as they were and reports no
				// change.
				Hashtable data = orgData as Hashtable;
				if (data == null)
					return false;
				bool ret = false;
				ret |= DatabaseTools.UpdateData(data, "level_stronghold", ref level_stronghold);
				ret |= DatabaseTools.UpdateData(data, "level_embassy", ref level_embassy);
				return ret;
			}
		}

		public long cityId;
		public long uid;
		public string cityName = string.Empty;
		public Coordinate cityLocation;
		/// <summary>
		/// The location before the last change; isLocationChanged stays set until a caller has
		/// played the move and cleared it.
		/// </summary>
		public Coordinate lastCityLocation;
		public bool isLocationChanged;
		public bool teleporting;
		public int level;
		public int marchSlot;
		public long peaceShieldJobId;
		public long in_fortress_id;
		public int clearAway;
		public double defenseValue;
		public int lastCityDefenseTime;
		public int outfireTime;
		/// <summary>
		/// These are created along with the city and decoded in place, so code that holds them
		/// keeps seeing the latest values.
		/// </summary>
		public CityResourceInfo resources = new CityResourceInfo();
		public CityTroopsInfo cityTroops = new CityTroopsInfo();
		public CityTroopsInfo totalTroops = new CityTroopsInfo();
		public CityHealingTroopsInfo hospitalTroops = new CityHealingTroopsInfo();
		public Buildings buildings = new Buildings();

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.CITY_ID, ref cityId);
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref cityName);
			// Coordinate is used here as a value copy, so decoding into the local leaves
			// cityLocation untouched until the move is recorded.
			Coordinate location = cityLocation;
			if (location.Decode(data[Params.LOCATION]))
			{
				// The first location is no move.
				if (cityLocation.K != 0 || cityLocation.X != 0 || cityLocation.Y != 0)
				{
					// Example: a city at (1, 100, 200) that decodes (1, 150, 210) keeps the old
					// spot here and sets isLocationChanged. The branch checks only that Decode
					// succeeded, not that the coordinates differ.
					lastCityLocation = cityLocation;
					isLocationChanged = true;
				}
				cityLocation = location;
				// A location that decodes always counts as a change.
				ret = true;
			}
			ret |= DatabaseTools.UpdateData(data, Params.LEVEL, ref level);
			ret |= DatabaseTools.UpdateData(data, Params.MARCH_SLOT, ref marchSlot);
			ret |= DatabaseTools.UpdateData(data, Params.PEACE_SHIELD_JOB_ID, ref peaceShieldJobId);
			ret |= DatabaseTools.UpdateData(data, Params.IN_FORTRESS_ID, ref in_fortress_id);
			ret |= DatabaseTools.UpdateData(data, Params.CLEAR_AWAY, ref clearAway);
			ret |= DatabaseTools.UpdateData(data, Params.DEFENSE_VALUE, ref defenseValue);
			ret |= DatabaseTools.UpdateData(data, Params.LAST_DEFENSE_TIME, ref lastCityDefenseTime);
			ret |= DatabaseTools.UpdateData(data, Params.OUTFIRE_TIME, ref outfireTime);
			// Nested records decode last; a missing sub-table passes null to their Decode.
			ret |= resources.Decode(data[Params.RESOURCES]);
			ret |= cityTroops.Decode(data[Params.TROOPS]);
			ret |= totalTroops.Decode(data[Params.TOTAL_TROOPS]);
			ret |= hospitalTroops.Decode(data[Params.HOSPITAL]);
			ret |= buildings.Decode(data[Params.BUILDINGS]);
			return ret;
		}

		public static long GetCityId(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.CITY_ID, ref id);
			return id;
		}
	}
}
