using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Rallies keyed by rally id. rallys lists every rally, targetList those aimed at the current
	/// player, which raise the target events as well.
	/// </summary>
	public class RallyDB
	{
		public event Action<long> onRallyDataChanged;
		public event Action<long> onRallyDataCreated;
		public event Action onRallyDataRemoved;
		public event Action<long> onRallyTargetDataCreated;
		public event Action<long> onRallyTargetDataChanged;
		public event Action<long> onRallyTargetDataRemove;

		public List<long> rallys = new List<long>();
		public List<long> targetList = new List<long>();

		Dictionary<long, RallyData> _datas = new Dictionary<long, RallyData>();

		public void Init()
		{
			_datas.Clear();
			rallys.Clear();
			targetList.Clear();
		}

		/// <summary>
		/// Also called by a rally whose timer ended, so listeners re-read its state.
		/// </summary>
		public void Publish_OnRallyDataChanged(long rallyId)
		{
			if (onRallyDataChanged != null)
				onRallyDataChanged(rallyId);
			if (targetList.Contains(rallyId) && onRallyTargetDataChanged != null)
				onRallyTargetDataChanged(rallyId);
		}

		void Publish_OnRallyDataCreated(long rallyId)
		{
			if (onRallyDataCreated != null)
				onRallyDataCreated(rallyId);
			if (targetList.Contains(rallyId) && onRallyTargetDataCreated != null)
				onRallyTargetDataCreated(rallyId);
		}

		static long GetRallyId(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (BaseData.CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, RallyData.Params.RALLY_ID, ref id);
			return id;
		}

		bool Update(object orgData, long updateTime)
		{
			long rallyId = GetRallyId(orgData);
			if (rallyId == 0)
				return false;
			RallyData data;
			// A rally that decodes as done removes itself from this table (RallyData.Decode).
			if (_datas.TryGetValue(rallyId, out data))
			{
				if (!data.Decode(orgData, updateTime) || !_datas.ContainsKey(rallyId))
					return false;
				Publish_OnRallyDataChanged(rallyId);
				return true;
			}
			data = new RallyData();
			if (!data.Decode(orgData, updateTime) || data.state == RallyData.RallyState.done)
				return false;
			_datas.Add(rallyId, data);
			rallys.Add(rallyId);
			if (data.targetUid == PlayerData.inst.uid)
				targetList.Add(rallyId);
			Publish_OnRallyDataCreated(rallyId);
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

		public RallyData Get(long rallyId)
		{
			RallyData data;
			_datas.TryGetValue(rallyId, out data);
			return data;
		}

		/// <summary>
		/// Rallies led by or aimed at that alliance.
		/// </summary>
		public List<RallyData> GetRallyesByAllianceId(long allianceId)
		{
			List<RallyData> result = new List<RallyData>();
			foreach (RallyData data in _datas.Values)
			{
				if (data.ownerAllianceId == allianceId || data.targetAllianceId == allianceId)
					result.Add(data);
			}
			return result;
		}

		public bool Remove(long rallyId, long updateTime)
		{
			RallyData data;
			if (!_datas.TryGetValue(rallyId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			if (targetList.Remove(rallyId) && onRallyTargetDataRemove != null)
				onRallyTargetDataRemove(rallyId);
			rallys.Remove(rallyId);
			_datas.Remove(rallyId);
			if (onRallyDataRemoved != null)
				onRallyDataRemoved();
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "rally_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Remove(GetRallyId(list[i]), updateTime);
		}
	}
}
