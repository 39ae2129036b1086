using System.Collections;

namespace DB
{
	/// <summary>
	/// One member of an alliance: uid, title (DBDefine.AllianceMemberTitle) and status (0 for an
	/// active member, -1 for one who is leaving).
	/// </summary>
	public class AllianceMemberData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_member";
			public const string UID = "uid";
			public const string ALLIANCE_ID = "alliance_id";
			public const string TITLE = "title";
			public const string STATUS = "status";
		}

		public long uid;
		public long allianceId;
		public int title;
		public int status;

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.TITLE, ref title);
			ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
			return ret;
		}

		/// <summary>
		/// Generals and above may buy in the alliance store.
		/// </summary>
		public bool HasAllianceStoreAccess()
		{
			return title >= DBDefine.AllianceMemberTitle.general;
		}

		public static long GetUid(object orgData)
		{
			return GetLong(orgData, Params.UID);
		}

		public static long GetAllianceID(object orgData)
		{
			return GetLong(orgData, Params.ALLIANCE_ID);
		}

		static long GetLong(object orgData, string key)
		{
			Hashtable data;
			long value = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, key, ref value);
			return value;
		}
	}
}
