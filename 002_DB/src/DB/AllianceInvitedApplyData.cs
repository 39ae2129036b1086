using System;
using System.Collections;

namespace DB
{
	/// <summary>
	/// An invitation from an alliance to a player, or a player's application to an alliance,
	/// keyed by uid and alliance_id. "status" is a Status number or name.
	/// </summary>
	public class AllianceInvitedApplyData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_invite_apply";
			public const string UID = "uid";
			public const string ALLIANCE_ID = "alliance_id";
			public const string STATUS = "status";
		}

		/// <summary>
		/// inviting: the alliance invited the player; asking: the player applied. REQUEST is an
		/// invitation still waiting for the player's answer.
		/// </summary>
		public enum Status
		{
			none = 0,
			inviting = 1,
			asking = 2,
			REQUEST = inviting,
		}

		public long uid;
		public long allianceId;
		public Status status;

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			Status newStatus;
			if (data[Params.STATUS] != null && Enum.TryParse<Status>(data[Params.STATUS].ToString(), true, out newStatus) && newStatus != status)
			{
				status = newStatus;
				ret = true;
			}
			return ret;
		}

		public static long GetLong(object orgData, string key)
		{
			Hashtable data;
			long value = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, key, ref value);
			return value;
		}
	}
}
