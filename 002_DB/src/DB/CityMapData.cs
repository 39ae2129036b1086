/*
 * Decodes one city-map building row from a server table into its id fields, type, plot and the
 * list of things it holds. Decode returns true when any field changed or when an in_building list
 * came in.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One building of a city map, keyed by uid, city_id and building_id (CityMapKey), on the city's
	/// plot "slot_id". "in_building" lists what the building holds, each entry a table of "type" and
	/// "value".
	/// </summary>
	public class CityMapData : BaseData
	{
		public struct Params
		{
			public const string KEY = "city_map";
			public const string UID = CityMapKey.Params.CITY_MAP_KEY_UID;
			public const string CITY_ID = CityMapKey.Params.CITY_MAP_KEY_CITY_ID;
			public const string BUILDING_ID = CityMapKey.Params.CITY_MAP_KEY_BUILDING_ID;
			public const string TYPE_ID = "type_id";
			public const string SLOT_ID = "slot_id";
			public const string IN_BUILDING = "in_building";
			public const string IN_BUILDING_TYPE = "type";
			public const string IN_BUILDING_VALUE = "value";
		}

		public long uid;
		public long cityId;
		public long buildingId;
		public int typeId;
		public int slotId;
		public List<InBuildingData> inBuildingData = new List<InBuildingData>();

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			// Every UpdateData runs whatever the earlier results were, because |= does not
			// short-circuit, so every field present in the row is read.
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.CITY_ID, ref cityId);
			ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref buildingId);
			ret |= DatabaseTools.UpdateData(data, Params.TYPE_ID, ref typeId);
			ret |= DatabaseTools.UpdateData(data, Params.SLOT_ID, ref slotId);
			// The list is rebuilt only when the row carries in_building as a list. Without that
			// key the previous entries stay, and list items that are not tables are skipped.
			ArrayList inBuilding = data[Params.IN_BUILDING] as ArrayList;
			if (inBuilding != null)
			{
				inBuildingData.Clear();
				for (int i = 0; i < inBuilding.Count; i++)
				{
					Hashtable row = inBuilding[i] as Hashtable;
					if (row == null)
						continue;
					InBuildingData entry = new InBuildingData();
					DatabaseTools.UpdateData(row, Params.IN_BUILDING_TYPE, ref entry.type);
					DatabaseTools.UpdateData(row, Params.IN_BUILDING_VALUE, ref entry.value);
					inBuildingData.Add(entry);
				}
				// A present list counts as a change even when it is empty or matches the old one.
				ret = true;
			}
			return ret;
		}
	}
}
