using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Alliance fortresses keyed by fortress id. The events carry the row itself.
	/// </summary>
	public class AllianceFortressDB
	{
		public event Action<AllianceFortressData> onDataChanged;
		public event Action<AllianceFortressData> onDataCreate;
		public event Action<AllianceFortressData> onDataUpdate;
		public event Action<AllianceFortressData> onDataRemoved;

		Dictionary<long, AllianceFortressData> _datas = new Dictionary<long, AllianceFortressData>();

		void Publish_OnDataChanged(AllianceFortressData data)
		{
			if (onDataChanged != null)
				onDataChanged(data);
		}

		void Publish_OnDataCreate(AllianceFortressData data)
		{
			if (onDataCreate != null)
				onDataCreate(data);
			Publish_OnDataChanged(data);
		}

		void Publish_OnDataUpdate(AllianceFortressData data)
		{
			if (onDataUpdate != null)
				onDataUpdate(data);
			Publish_OnDataChanged(data);
		}

		void Publish_OnDataRemoved(AllianceFortressData data)
		{
			if (onDataRemoved != null)
				onDataRemoved(data);
			Publish_OnDataChanged(data);
		}

		bool Update(object orgData, long updateTime)
		{
			long fortressId = AllianceFortressData.GetFortressId(orgData);
			if (fortressId == 0)
				return false;
			AllianceFortressData data;
			if (_datas.TryGetValue(fortressId, out data))
			{
				if (!data.Decode(orgData, updateTime))
					return false;
				Publish_OnDataUpdate(data);
				return true;
			}
			data = new AllianceFortressData();
			if (!data.Decode(orgData, updateTime))
				return false;
			_datas.Add(fortressId, data);
			Publish_OnDataCreate(data);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		public AllianceFortressData Get(long fortressId)
		{
			AllianceFortressData data;
			_datas.TryGetValue(fortressId, out data);
			return data;
		}

		public AllianceFortressData GetDataByCoordinate(Coordinate location)
		{
			foreach (AllianceFortressData data in _datas.Values)
			{
				if (data.Location.Equals(location))
					return data;
			}
			return null;
		}

		public List<AllianceFortressData> GetByAllianceId(long allianceId)
		{
			List<AllianceFortressData> result = new List<AllianceFortressData>();
			foreach (AllianceFortressData data in _datas.Values)
			{
				if (data.allianceId == allianceId)
					result.Add(data);
			}
			return result;
		}

		/// <summary>
		/// The fortress placed by the current player's alliance, or null.
		/// </summary>
		public AllianceFortressData GetMyFortressData()
		{
			if (PlayerData.inst.allianceId == 0)
				return null;
			List<AllianceFortressData> mine = GetByAllianceId(PlayerData.inst.allianceId);
			return mine.Count > 0 ? mine[0] : null;
		}

		/// <summary>
		/// Drops the current player's alliance fortress from the table, raising onDataRemoved.
		/// </summary>
		public void DelMyFortressData()
		{
			AllianceFortressData data = GetMyFortressData();
			if (data == null)
				return;
			_datas.Remove(data.fortressId);
			Publish_OnDataRemoved(data);
		}

		bool Remove(long fortressId, long updateTime)
		{
			AllianceFortressData data;
			if (!_datas.TryGetValue(fortressId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			_datas.Remove(fortressId);
			Publish_OnDataRemoved(data);
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "fortress_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Remove(AllianceFortressData.GetFortressId(list[i]), updateTime);
		}
	}
}
