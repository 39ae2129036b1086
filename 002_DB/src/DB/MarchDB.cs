using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Marches keyed by march id, sorted into the current player's own marches (marchOwner), the
	/// marches aimed at the player (marchTarget) and all others (othersMarch). Created, updated and
	/// remove each raise their own event and then onDataChanged; the owner and target lists raise
	/// their own events as well.
	/// </summary>
	public class MarchDB
	{
		public event Action<long> onDataChanged;
		public event Action<long> onDataCreate;
		public event Action<long> onDataUpdate;
		public event Action<long> onDataRemove;
		public event Action onDataRemoved;
		public event Action<long> onOwnerDataRemove;
		public event Action<long> onTargetDataCreate;
		public event Action<long> onTargetDataChanged;
		public event Action<long> onTargetDataRemove;

		public List<long> marchOwner = new List<long>();
		public List<long> marchTarget = new List<long>();
		public List<long> othersMarch = new List<long>();

		Dictionary<long, MarchData> _datas = new Dictionary<long, MarchData>();

		public void Init()
		{
			_datas.Clear();
			marchOwner.Clear();
			marchTarget.Clear();
			othersMarch.Clear();
		}

		void Publish_OnDataChanged(long marchId)
		{
			if (onDataChanged != null)
				onDataChanged(marchId);
		}

		void Publish_OnDataCreate(long marchId)
		{
			if (onDataCreate != null)
				onDataCreate(marchId);
			Publish_OnDataChanged(marchId);
		}

		void Publish_OnDataUpdate(long marchId)
		{
			if (onDataUpdate != null)
				onDataUpdate(marchId);
			Publish_OnDataChanged(marchId);
		}

		void Publish_OnDataRemove(long marchId)
		{
			if (onDataRemove != null)
				onDataRemove(marchId);
			Publish_OnDataChanged(marchId);
		}

		void Publish_OnDataRemoved()
		{
			if (onDataRemoved != null)
				onDataRemoved();
		}

		void Publish_OnTargetDataCreate(long marchId)
		{
			if (onTargetDataCreate != null)
				onTargetDataCreate(marchId);
		}

		void Publish_OnTargetDataChanged(long marchId)
		{
			if (onTargetDataChanged != null)
				onTargetDataChanged(marchId);
		}

		void Publish_OnTargetDataRemove(long marchId)
		{
			if (onTargetDataRemove != null)
				onTargetDataRemove(marchId);
		}

		void Publish_OnOwnerDataRemove(long marchId)
		{
			if (onOwnerDataRemove != null)
				onOwnerDataRemove(marchId);
		}

		List<long> ListOf(MarchData data)
		{
			if (data.ownerUid == PlayerData.inst.uid)
				return marchOwner;
			if (data.targetUid == PlayerData.inst.uid)
				return marchTarget;
			return othersMarch;
		}

		bool Update(object orgData, long updateTime)
		{
			long marchId = MarchData.GetMarchId(orgData);
			if (marchId == 0)
				return false;
			MarchData data;
			if (_datas.TryGetValue(marchId, out data))
			{
				List<long> before = ListOf(data);
				if (!data.Decode(orgData, updateTime))
					return false;
				List<long> after = ListOf(data);
				if (before != after)
				{
					before.Remove(marchId);
					after.Add(marchId);
				}
				Publish_OnDataUpdate(marchId);
				if (after == marchTarget)
					Publish_OnTargetDataChanged(marchId);
				return true;
			}
			data = new MarchData();
			if (!data.Decode(orgData, updateTime))
				return false;
			_datas.Add(marchId, data);
			List<long> list = ListOf(data);
			list.Add(marchId);
			Publish_OnDataCreate(marchId);
			if (list == marchTarget)
				Publish_OnTargetDataCreate(marchId);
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

		public MarchData Get(long marchId)
		{
			MarchData data;
			_datas.TryGetValue(marchId, out data);
			return data;
		}

		bool Remove(long marchId, long updateTime)
		{
			MarchData data;
			if (!_datas.TryGetValue(marchId, out data) || !data.CheckUpdateTime(updateTime))
				return false;
			List<long> list = ListOf(data);
			Publish_OnDataRemove(marchId);
			if (list == marchOwner)
				Publish_OnOwnerDataRemove(marchId);
			else if (list == marchTarget)
				Publish_OnTargetDataRemove(marchId);
			list.Remove(marchId);
			_datas.Remove(marchId);
			Publish_OnDataRemoved();
			return true;
		}

		/// <summary>
		/// Each entry is a row holding "march_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Remove(MarchData.GetMarchId(orgDatas), updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Remove(MarchData.GetMarchId(list[i]), updateTime);
		}

		public List<long> GetOwnerListByType(MarchData.MarchType type)
		{
			return FilterByType(marchOwner, type);
		}

		public List<long> GetTargetListByType(MarchData.MarchType type)
		{
			return FilterByType(marchTarget, type);
		}

		List<long> FilterByType(List<long> ids, MarchData.MarchType type)
		{
			List<long> result = new List<long>();
			for (int i = 0; i < ids.Count; i++)
			{
				if (_datas[ids[i]].type == type)
					result.Add(ids[i]);
			}
			return result;
		}

		/// <summary>
		/// Marches sent by or aimed at that alliance.
		/// </summary>
		public List<MarchData> GetMarchesByAllianceId(long allianceId)
		{
			List<MarchData> result = new List<MarchData>();
			foreach (MarchData data in _datas.Values)
			{
				if (data.ownerAllianceId == allianceId || data.targetAllianceId == allianceId)
					result.Add(data);
			}
			return result;
		}

		/// <summary>
		/// Reinforce marches aimed at that player.
		/// </summary>
		public List<MarchData> GetReinforceByUid(long uid)
		{
			List<MarchData> result = new List<MarchData>();
			foreach (MarchData data in _datas.Values)
			{
				if (data.type == MarchData.MarchType.reinforce && data.targetUid == uid)
					result.Add(data);
			}
			return result;
		}

		/// <summary>
		/// True when one of the current player's own marches reinforces that player.
		/// </summary>
		public bool IsTargetUserBeReinforced(long uid)
		{
			for (int i = 0; i < marchOwner.Count; i++)
			{
				MarchData data = _datas[marchOwner[i]];
				if (data.type == MarchData.MarchType.reinforce && data.targetUid == uid)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Drops the marches of other players that start or end in the map block whose origin is
		/// (blockX, blockY), without raising events.
		/// </summary>
		public void ClearThirdPartMarch(int blockX, int blockY)
		{
			for (int i = othersMarch.Count - 1; i >= 0; i--)
			{
				MarchData data = _datas[othersMarch[i]];
				if (InBlock(data.ownerLocation, blockX, blockY) || InBlock(data.targetLocation, blockX, blockY))
				{
					_datas.Remove(othersMarch[i]);
					othersMarch.RemoveAt(i);
				}
			}
		}

		static bool InBlock(Coordinate location, int blockX, int blockY)
		{
			Coordinate origin = BlockData.CalculateBlockOrigin(location);
			return origin.X == blockX && origin.Y == blockY;
		}
	}
}
