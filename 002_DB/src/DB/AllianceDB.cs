using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Alliances keyed by alliance id. Created, updated and remove each raise their own event first and then
	/// onDataChanged; onDataRemoved follows once the row is gone.
	/// </summary>
	public class AllianceDB
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataCreate;
		public event Action<long> onDataUpdate;
		public event Action<long> onDataRemove;
		public event Action<long> onDataRemoved;

		Dictionary<long, AllianceData> _datas = new Dictionary<long, AllianceData>();

		void Publish_OnDataChanged(long allianceId)
		{
			if (onDataChanged != null)
				onDataChanged(allianceId);
		}

		void Publish_OnDataCreate(long allianceId)
		{
			if (onDataCreate != null)
				onDataCreate(allianceId);
			Publish_OnDataChanged(allianceId);
		}

		void Publish_OnDataUpdate(long allianceId)
		{
			if (onDataUpdate != null)
				onDataUpdate(allianceId);
			Publish_OnDataChanged(allianceId);
		}

		void Publish_OnDataRemove(long allianceId)
		{
			if (onDataRemove != null)
				onDataRemove(allianceId);
			Publish_OnDataChanged(allianceId);
		}

		void Publish_OnDataRemoved(long allianceId)
		{
			if (onDataRemoved != null)
				onDataRemoved(allianceId);
		}

		bool Update(object orgData, long updateTime)
		{
			long allianceId = AllianceData.GetAllianceId(orgData);
			if (allianceId == 0)
				return false;
			AllianceData data;
			if (_datas.TryGetValue(allianceId, out data))
			{
				if (!data.Decode(orgData, updateTime))
					return false;
				Publish_OnDataUpdate(allianceId);
				return true;
			}
			data = new AllianceData();
			if (!data.Decode(orgData, updateTime))
				return false;
			_datas.Add(allianceId, data);
			Publish_OnDataCreate(allianceId);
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

		public AllianceData Get(long allianceId)
		{
			AllianceData data;
			_datas.TryGetValue(allianceId, out data);
			return data;
		}

		bool Remove(long allianceId, long updateTime)
		{
			AllianceData data;
			if (!_datas.TryGetValue(allianceId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			Publish_OnDataRemove(allianceId);
			_datas.Remove(allianceId);
			Publish_OnDataRemoved(allianceId);
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "alliance_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Remove(AllianceData.GetAllianceId(orgDatas), updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Remove(AllianceData.GetAllianceId(list[i]), updateTime);
		}
	}
}
