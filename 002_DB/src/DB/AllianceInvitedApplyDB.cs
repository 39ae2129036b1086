/*
 * Stores invitation and application rows in a KeyedDB keyed by the pair of user id and alliance
 * id. The overrides give KeyedDB a row's key, a key check, the decoding step and the change and
 * removal hooks. The public queries scan the stored rows by user, by alliance, or for applications
 * that are still waiting.
 */
using System;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// Invitations and applications keyed by (uid, alliance id). onDataChanged carries both ids;
	/// onDataRemoved follows a removal.
	/// </summary>
	public class AllianceInvitedApplyDB : KeyedDB<KeyValuePair<long, long>, AllianceInvitedApplyData>
	{
		public event Action<long, long> onDataChanged;
		public event Action onDataRemoved;

		/// <summary>
		/// A row holds "uid" and "alliance_id".
		/// </summary>
		protected override KeyValuePair<long, long> KeyOf(object orgData)
		{
			return new KeyValuePair<long, long>(
				AllianceInvitedApplyData.GetLong(orgData, AllianceInvitedApplyData.Params.UID),
				AllianceInvitedApplyData.GetLong(orgData, AllianceInvitedApplyData.Params.ALLIANCE_ID));
		}

		protected override bool IsKey(KeyValuePair<long, long> key)
		{
			// A zero on either side makes the pair an invalid key.
			return key.Key != 0 && key.Value != 0;
		}

		protected override bool Decode(AllianceInvitedApplyData data, object orgData, long updateTime)
		{
			return data.Decode(orgData, updateTime);
		}

		protected override void OnChanged(KeyValuePair<long, long> key, AllianceInvitedApplyData data)
		{
			if (onDataChanged != null)
				onDataChanged(key.Key, key.Value);
		}

		protected override void OnRemoved(KeyValuePair<long, long> key, AllianceInvitedApplyData data)
		{
			// Calls the base handling first, then raises onDataRemoved, which carries no ids.
			base.OnRemoved(key, data);
			if (onDataRemoved != null)
				onDataRemoved();
		}

		public List<AllianceInvitedApplyData> GetDataByUid(long uid)
		{
			List<AllianceInvitedApplyData> result = new List<AllianceInvitedApplyData>();
			// Each of these queries scans all of _datas and returns a new list, which is empty
			// when nothing matches.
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
				// Rows for that alliance count only with status asking; any other status is
				// ignored.
				if (data.allianceId == allianceId && data.status == AllianceInvitedApplyData.Status.asking)
					return true;
			}
			return false;
		}
	}
}
