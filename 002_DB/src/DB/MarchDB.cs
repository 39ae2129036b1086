using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Marches keyed by march id, sorted into the current player's own marches (marchOwner), the
	/// marches aimed at the player (marchTarget) and all others (othersMarch). Created, updated and
	/// remove each raise their own event and then onDataChanged; the owner and target lists raise
	/// their own events as well.
	/// </summary>
	public class MarchDB : KeyedEventsDB<MarchData>
	{
		public event Action onDataRemoved;
		public event Action<long> onOwnerDataRemove;
		public event Action<long> onTargetDataCreate;
		public event Action<long> onTargetDataChanged;
		public event Action<long> onTargetDataRemove;

		public List<long> marchOwner = new List<long>();
		public List<long> marchTarget = new List<long>();
		public List<long> othersMarch = new List<long>();

		public void Init()
		{
			_datas.Clear();
			marchOwner.Clear();
			marchTarget.Clear();
			othersMarch.Clear();
		}

		static void Publish(Action<long> handlers, long marchId)
		{
			if (handlers != null)
				handlers(marchId);
		}

		List<long> ListOf(MarchData data)
		{
			if (data.ownerUid == PlayerData.inst.uid)
				return marchOwner;
			if (data.targetUid == PlayerData.inst.uid)
				return marchTarget;
			return othersMarch;
		}

		protected override long KeyOf(object orgData)
		{
			return MarchData.GetMarchId(orgData);
		}

		protected override bool Decode(MarchData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		/// <summary>
		/// A march whose owner or target changed moves to its new list.
		/// </summary>
		protected override void OnSet(long marchId, MarchData data, bool created)
		{
			List<long> list = ListOf(data);
			if (!list.Contains(marchId))
			{
				marchOwner.Remove(marchId);
				marchTarget.Remove(marchId);
				othersMarch.Remove(marchId);
				list.Add(marchId);
			}
			base.OnSet(marchId, data, created);
			if (list == marchTarget)
				Publish(created ? onTargetDataCreate : onTargetDataChanged, marchId);
		}

		protected override void OnRemoving(long marchId, MarchData data)
		{
			List<long> list = ListOf(data);
			base.OnRemoving(marchId, data);
			if (list == marchOwner)
				Publish(onOwnerDataRemove, marchId);
			else if (list == marchTarget)
				Publish(onTargetDataRemove, marchId);
			list.Remove(marchId);
		}

		protected override void OnRemoved(long marchId, MarchData data)
		{
			if (onDataRemoved != null)
				onDataRemoved();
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
