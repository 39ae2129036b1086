/*
 * Decodes one alliance fortress row into plain fields plus two tables, which are rebuilt whenever
 * the row carries them. Decode checks parsing and the update time first. It then merges the scalar
 * keys, the location, and the troop and benefit tables, and reports whether anything was applied.
 * GetFortressId reads the id from a raw row so that a store can find the object before decoding.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One alliance fortress. allianceId is the alliance that placed it, OwnerAllianceID the one
	/// holding it now (0 for none). State is the server's word for it ("unComplete", "demolishing",
	/// ...). troops is a table of member uid to march id, benefits one of benefit id to value.
	/// </summary>
	public class AllianceFortressData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_fortress";
			public const string FORTRESS_ID = "fortress_id";
			public const string ALLIANCE_ID = "alliance_id";
			public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
			public const string OWNER_UID = "uid";
			public const string NAME = "name";
			public const string STATE = "state";
			public const string LOCATION = "location";
			public const string DURABILITY = "durability";
			public const string DURABILITY_TIME = "durability_time";
			public const string FINISH_TIME = "finish_time";
			public const string MAX_TROOPS = "max_troops";
			public const string TROOPS = "troops";
			public const string BENEFITS = "benefits";
		}

		/// <summary>
		/// This is the only state value tested in code. IsComplete is true for every other value,
		/// including the empty string held before the first Decode.
		/// </summary>
		public const string STATE_UNCOMPLETE = "unComplete";

		public long fortressId;
		public long allianceId;
		public long OwnerAllianceID;
		public long OwnerUid;
		public string Name = string.Empty;
		public string State = string.Empty;
		public Coordinate Location;
		public long Durability;
		public int UpdateDurationTime;
		public int FinishTime;
		public long MaxTroopsCount;
		public Dictionary<long, long> Troops = new Dictionary<long, long>();
		public Dictionary<int, float> Benefits = new Dictionary<int, float>();

		public bool IsComplete
		{
			get { return State != STATE_UNCOMPLETE; }
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.FORTRESS_ID, ref fortressId);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref OwnerAllianceID);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref OwnerUid);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
			ret |= DatabaseTools.UpdateData(data, Params.STATE, ref State);
			// Hashtable indexing gives null for a missing key, so Location.Decode receives null
			// when the row has no location; its result counts toward ret like the others.
			ret |= Location.Decode(data[Params.LOCATION]);
			ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
			ret |= DatabaseTools.UpdateData(data, Params.DURABILITY_TIME, ref UpdateDurationTime);
			ret |= DatabaseTools.UpdateData(data, Params.FINISH_TIME, ref FinishTime);
			ret |= DatabaseTools.UpdateData(data, Params.MAX_TROOPS, ref MaxTroopsCount);
			// A troops table replaces the whole dictionary, so marches missing from a newer table
			// are dropped; when a row has no table, the old entries stay.
			Hashtable troops = data[Params.TROOPS] as Hashtable;
			if (troops != null)
			{
				Troops.Clear();
				foreach (DictionaryEntry entry in troops)
				{
					long uid, marchId;
					// Entries whose key or value is not a whole number are skipped without error.
					// For example, key "12" with value "345" stores march 345 for uid 12, while an
					// entry with a null value is ignored.
					if (long.TryParse(entry.Key.ToString(), out uid) && entry.Value != null && long.TryParse(entry.Value.ToString(), out marchId))
						Troops[uid] = marchId;
				}
				// Any table that is present counts as a change, even when it is empty or the same
				// as before.
				ret = true;
			}
			Hashtable benefits = data[Params.BENEFITS] as Hashtable;
			if (benefits != null)
			{
				Benefits.Clear();
				foreach (DictionaryEntry entry in benefits)
				{
					int id;
					float value;
					// Parses with the invariant culture so that a value like "0.15" reads the same
					// under any device locale.
					if (int.TryParse(entry.Key.ToString(), out id) && entry.Value != null && float.TryParse(entry.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
						Benefits[id] = value;
				}
				ret = true;
			}
			return ret;
		}

		public static long GetFortressId(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.FORTRESS_ID, ref id);
			return id;
		}
	}
}
