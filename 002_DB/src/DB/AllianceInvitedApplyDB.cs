using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Invitations and applications keyed by (uid, alliance id). onDataChanged carries both ids;
	/// onDataRemoved follows a removal.
	/// </summary>
	public class AllianceInvitedApplyDB
	{
		public event Action<long, long> onDataChanged;
		public event Action onDataRemoved;

		Dictionary<KeyValuePair<long, long>, AllianceInvitedApplyData> _datas = new Dictionary<KeyValuePair<long, long>, AllianceInvitedApplyData>();

		static KeyValuePair<long, long> KeyOf(object orgData)
		{
			return new KeyValuePair<long, long>(
				AllianceInvitedApplyData.GetLong(orgData, AllianceInvitedApplyData.Params.UID),
				AllianceInvitedApplyData.GetLong(orgData, AllianceInvitedApplyData.Params.ALLIANCE_ID));
		}

		bool Update(object orgData, long updateTime)
		{
			KeyValuePair<long, long> key = KeyOf(orgData);
			if (key.Key == 0 || key.Value == 0)
				return false;
			AllianceInvitedApplyData data;
			bool known = _datas.TryGetValue(key, out data);
			if (!known)
				data = new AllianceInvitedApplyData();
			if (!data.Decode(orgData, updateTime))
				return false;
			if (!known)
				_datas.Add(key, data);
			if (onDataChanged != null)
				onDataChanged(key.Key, key.Value);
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

		public List<AllianceInvitedApplyData> GetDataByUid(long uid)
		{
			List<AllianceInvitedApplyData> result = new List<AllianceInvitedApplyData>();
			foreach (AllianceInvitedApplyData data in _datas.Values)
			{
				if (data.uid == uid)
					result.Add(data);
			}
			return result;
		}

		public List<AllianceInvitedApplyData> GetDataByAllianceId(long allianceId)
		{
			List<AllianceInvitedApplyData> result = new List<AllianceInvitedApplyData>();
			foreach (AllianceInvitedApplyData data in _datas.Values)
			{
				if (data.allianceId == allianceId)
					result.Add(data);
			}
			return result;
		}

		/// <summary>
		/// True while an application to that alliance is waiting.
		/// </summary>
		public bool IsApplied(long allianceId)
		{
			foreach (AllianceInvitedApplyData data in _datas.Values)
			{
				if (data.allianceId == allianceId && data.status == AllianceInvitedApplyData.Status.asking)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Each entry is a row holding "uid" and "alliance_id".
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				KeyValuePair<long, long> key = KeyOf(list[i]);
				AllianceInvitedApplyData data;
				if (!_datas.TryGetValue(key, out data) || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(key);
				if (onDataChanged != null)
					onDataChanged(key.Key, key.Value);
				if (onDataRemoved != null)
					onDataRemoved();
			}
		}
	}
}
