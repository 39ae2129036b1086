/*
 * Composite key of uid, city id and building id that CityMapDB uses to index city map records.
 * Decode resets the key to invalid defaults and then reads whichever of the three fields the
 * Hashtable payload contains.
 */
using System.Collections;

namespace DB
{
    public struct CityMapKey
    {
        public struct Params
        {
            public const string CITY_MAP_KEY_UID			= "uid";
            public const string CITY_MAP_KEY_CITY_ID		= "city_id";
            public const string CITY_MAP_KEY_BUILDING_ID	= "building_id";
        }

        // Key Params
        public long uid;
        public long cityId;
        public long buildingId;

        public void Decode(object orgData)
        {
            Clear();

            if (orgData == null)
            {
                return;
            }

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return;
            }

            DatabaseTools.UpdateData(data, Params.CITY_MAP_KEY_UID, ref uid);
            DatabaseTools.UpdateData(data, Params.CITY_MAP_KEY_CITY_ID, ref cityId);
            DatabaseTools.UpdateData(data, Params.CITY_MAP_KEY_BUILDING_ID, ref buildingId);
        }

        public void Clear()
        {
            // The sentinels differ: cityId uses -1, so city id 0 counts as valid, while uid and
            // buildingId use 0.
            uid = 0;
            cityId = -1;
            buildingId = 0;
        }

        public bool isInvalid
        {
            // For example, a payload with uid 5 and building_id 7 but no city_id leaves cityId at
            // -1, so the key is invalid.
            get { return uid == 0 || cityId == -1 || buildingId == 0; }
        }

        public override bool Equals(object obj)
        {
            CityMapKey cityMapKey = (CityMapKey)obj;
            // Two keys are equal when all three fields match.
            return cityMapKey.uid == uid && cityMapKey.cityId == cityId && cityMapKey.buildingId == buildingId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public string ShowInfo()
        {
            return string.Format("uid : {0}; cityId: {1}; buildingId: {2}", uid, cityId, buildingId);
        }
    }

}
