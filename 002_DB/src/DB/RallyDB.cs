using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Rallies keyed by rally id. rallys lists every rally, targetList those aimed at the current
	/// player, which raise the target events as well.
	/// </summary>
	public class RallyDB : KeyedDB<long, RallyData>
	{
		public event Action<long> onRallyDataChanged;
		public event Action<long> onRallyDataCreated;
		public event Action onRallyDataRemoved;
		public event Action<long> onRallyTargetDataCreated;
		public event Action<long> onRallyTargetDataChanged;
		public event Action<long> onRallyTargetDataRemove;

		public List<long> rallys = new List<long>();
		public List<long> targetList = new List<long>();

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

		protected override long KeyOf(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (BaseData.CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, RallyData.Params.RALLY_ID, ref id);
			return id;
		}

		/// <summary>
		/// A known rally that decodes as done removes itself from this table (RallyData.Decode); a
		/// new one that is done is not kept.
		/// </summary>
		protected override bool Decode(RallyData data, object orgData, long updateTime)
		{
			if (!data.Decode(orgData, updateTime))
				return false;
			return _datas.ContainsKey(data.rallyId) || data.state != RallyData.RallyState.done;
		}

		protected override void OnSet(long rallyId, RallyData data, bool created)
		{
			if (!created)
			{
				Publish_OnRallyDataChanged(rallyId);
				return;
			}
			rallys.Add(rallyId);
			if (data.targetUid == PlayerData.inst.uid)
				targetList.Add(rallyId);
			Publish_OnRallyDataCreated(rallyId);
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
			return RemoveRow(rallyId, updateTime);
		}

		protected override void OnRemoving(long rallyId, RallyData data)
		{
			if (targetList.Remove(rallyId) && onRallyTargetDataRemove != null)
				onRallyTargetDataRemove(rallyId);
			rallys.Remove(rallyId);
		}

		protected override void OnRemoved(long rallyId, RallyData data)
		{
			if (onRallyDataRemoved != null)
				onRallyDataRemoved();
		}
	}
}
