/*
 * Holds one relation row between two alliances and decodes it under the same parse and update time
 * checks as the other records. GetLong lets callers read an id from a raw row before any object
 * exists.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// How an alliance stands to another one: "status" 1 marks friends, 2 enemies, anything else
	/// neutral.
	/// </summary>
	public class AllianceDiplomacyData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_diplomacy";
			public const string ALLIANCE_ID = "alliance_id";
			public const string OPP_ALLIANCE_ID = "opp_alliance_id";
			public const string STATUS = "status";
		}

		public const int STATUS_FRIENDS = 1;
		public const int STATUS_ENEMY = 2;

		public long allianceId;
		public long oppAllianceId;
		public int status;

		public bool isFriends
		{
			get { return status == STATUS_FRIENDS; }
		}

		public bool isEnemy
		{
			get { return status == STATUS_ENEMY; }
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.OPP_ALLIANCE_ID, ref oppAllianceId);
			ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
			return ret;
		}

		/// <summary>
		/// Returns 0 when the row cannot be parsed, since value starts at 0 and only UpdateData can
		/// change it. The container reads both alliance_id and opp_alliance_id through this method.
		/// </summary>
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
