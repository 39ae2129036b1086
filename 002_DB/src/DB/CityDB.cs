using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Cities keyed by city id. onDataChanged follows every create, update and remove;
	/// onCityTroopChanged also fires when a row carries the city's troops; onDataRemoved follows a
	/// removal.
	/// </summary>
	public class CityDB
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataCreate;
		public event Action<long> onDataUpdate;
		public event Action<long> onDataRemove;
		public event Action onDataRemoved;
		public event Action<long> onCityTroopChanged;

		Dictionary<long, CityData> _datas = new Dictionary<long, CityData>();

		void Publish_OnDataChanged(long cityId)
		{
			if (onDataChanged != null)
				onDataChanged(cityId);
		}

		void Publish_OnDataCreate(long cityId)
		{
			if (onDataCreate != null)
				onDataCreate(cityId);
			Publish_OnDataChanged(cityId);
		}

		void Publish_OnDataUpdate(long cityId)
		{
			if (onDataUpdate != null)
				onDataUpdate(cityId);
			Publish_OnDataChanged(cityId);
		}

		void Publish_OnDataRemove(long cityId)
		{
			if (onDataRemove != null)
				onDataRemove(cityId);
			Publish_OnDataChanged(cityId);
		}

		void Publish_OnDataRemoved()
		{
			if (onDataRemoved != null)
				onDataRemoved();
		}

		void Publish_OnCityTroopChanged(long cityId)
		{
			if (onCityTroopChanged != null)
				onCityTroopChanged(cityId);
		}

		bool Update(object orgData, long updateTime)
		{
			long cityId = CityData.GetCityId(orgData);
			if (cityId == 0)
				return false;
			CityData data;
			bool known = _datas.TryGetValue(cityId, out data);
			if (!known)
				data = new CityData();
			if (!data.Decode(orgData, updateTime))
				return false;
			if (known)
			{
				Publish_OnDataUpdate(cityId);
			}
			else
			{
				_datas.Add(cityId, data);
				Publish_OnDataCreate(cityId);
			}
			if (((Hashtable)orgData).ContainsKey(CityData.Params.TROOPS))
				Publish_OnCityTroopChanged(cityId);
			return true;
		}

		/// <summary>
		/// Takes one row or a list of rows.
		/// </summary>
		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		public CityData Get(long cityId)
		{
			CityData data;
			_datas.TryGetValue(cityId, out data);
			return data;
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

		bool Remove(long cityId, long updateTime)
		{
			CityData data;
			if (!_datas.TryGetValue(cityId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			Publish_OnDataRemove(cityId);
			_datas.Remove(cityId);
			Publish_OnDataRemoved();
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "city_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Remove(CityData.GetCityId(orgDatas), updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Remove(CityData.GetCityId(list[i]), updateTime);
		}
	}
}
