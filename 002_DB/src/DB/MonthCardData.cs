/*
 * Decodes the player's month card row into its uid, expiry time and last reward time, and reports
 * whether any of them changed.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// The player's month card: active until expiration_date, with the time its daily reward was
	/// last taken (both server seconds).
	/// </summary>
	public class MonthCardData : BaseData
	{
		public struct Params
		{
			public const string KEY = "user_card";
			public const string UID = "uid";
			public const string EXPIRATION_DATE = "expiration_date";
			public const string LAST_AWARD_TIME = "last_award_time";
		}

		public long uid;
		public long expiration_date;
		public long last_award_time;

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			// Every field is read; |= keeps evaluating after the first change.
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.EXPIRATION_DATE, ref expiration_date);
			ret |= DatabaseTools.UpdateData(data, Params.LAST_AWARD_TIME, ref last_award_time);
			return ret;
		}

		/// <summary>
		/// Reads only the uid, starting from 0. It therefore returns 0 when the payload is not a
		/// table, lacks a numeric uid, or holds a uid of 0.
		/// </summary>
		public static long GetUid(object orgData)
		{
			Hashtable data;
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.UID, ref id);
			return id;
		}
	}
}
