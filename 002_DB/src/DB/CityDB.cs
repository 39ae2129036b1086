using System;
using System.Collections;

namespace DB
{
	/// <summary>
	/// Cities keyed by city id. onCityTroopChanged also fires when a row carries the city's troops;
	/// onDataRemoved follows a removal.
	/// </summary>
	public class CityDB : KeyedEventsDB<CityData>
	{
		public event Action onDataRemoved;
		public event Action<long> onCityTroopChanged;

		protected override long KeyOf(object orgData)
		{
			return CityData.GetCityId(orgData);
		}

		protected override bool Decode(CityData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override bool UpdateRow(object orgData, long updateTime)
		{
			if (!base.UpdateRow(orgData, updateTime))
				return false;
			if (((Hashtable)orgData).ContainsKey(CityData.Params.TROOPS) && onCityTroopChanged != null)
				onCityTroopChanged(KeyOf(orgData));
			return true;
		}

		protected override void OnRemoved(long cityId, CityData data)
		{
			if (onDataRemoved != null)
				onDataRemoved();
		}

		/// <summary>
		/// The first city of that player, or null.
		/// </summary>
		public CityData GetByUid(long uid)
		{
			foreach (CityData data in _datas.Values)
			{
				if (data.uid == uid)
					return data;
			}
			return null;
		}
	}
}
