using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Alliance fortresses keyed by fortress id. The events carry the row itself: onDataUpdate
	/// follows a change of a known fortress, onDataRemoved a removal.
	/// </summary>
	public class AllianceFortressDB : KeyedDB<long, AllianceFortressData>
	{
		public event Action<AllianceFortressData> onDataUpdate;
		public event Action<AllianceFortressData> onDataRemoved;

		protected override long KeyOf(object orgData)
		{
			return AllianceFortressData.GetFortressId(orgData);
		}

		protected override bool Decode(AllianceFortressData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override void OnSet(long fortressId, AllianceFortressData data, bool created)
		{
			if (!created && onDataUpdate != null)
				onDataUpdate(data);
		}

		protected override void OnRemoved(long fortressId, AllianceFortressData data)
		{
			if (onDataRemoved != null)
				onDataRemoved(data);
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
			OnRemoved(data.fortressId, data);
		}
	}
}
