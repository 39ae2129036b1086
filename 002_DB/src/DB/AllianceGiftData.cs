/*
 * Decodes one alliance gift row under the shared parse and update time checks and reports whether
 * any field was applied. GetGiftId reads the gift id straight from a raw row.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// A gift the alliance received, with its gift type and the server time it expires.
	/// </summary>
	public class AllianceGiftData : BaseData
	{
		public struct Params
		{
			public const string KEY = "alliance_gift";
			public const string GIFT_ID = "gift_id";
			public const string TYPE_ID = "type_id";
			public const string EXPIRE = "expire";
		}

		public int giftId;
		public int typeId;
		public int expire;

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.GIFT_ID, ref giftId);
			ret |= DatabaseTools.UpdateData(data, Params.TYPE_ID, ref typeId);
			ret |= DatabaseTools.UpdateData(data, Params.EXPIRE, ref expire);
			return ret;
		}

		public static long GetGiftId(object orgData)
		{
			Hashtable data;
			// Only UpdateData can change id, so 0 comes back when the row cannot be parsed.
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.GIFT_ID, ref id);
			return id;
		}
	}
}
