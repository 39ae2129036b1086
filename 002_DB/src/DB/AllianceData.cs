/*
 * Mirrors one alliance's server record. Decode copies each field present in a row onto the object
 * and reports whether any copy reported true. It first refuses rows that fail parsing or whose
 * update time CheckAndResetUpdateTime rejects. The member, trade, help and diplomacy containers
 * are filled through their own paths and never by Decode. GetAllianceId reads the id from a raw
 * row without decoding, so a caller can find the right object before updating it.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// One alliance. Its members, trades, help requests and relations arrive under their own keys
	/// and are kept in the containers here.
	/// </summary>
	public class AllianceData : BaseData
	{
		/// <summary>
		/// KEY is not read by Decode; every other constant is a row key that Decode reads.
		/// </summary>
		public struct Params
		{
			public const string KEY = "alliance";
			public const string ALLIANCE_ID = "alliance_id";
			public const string NAME = "name";
			public const string ACRONYM = "acronym";
			public const string LANGUAGE = "language";
			public const string SYMBOL_CODE = "symbol_code";
			public const string POWER = "power";
			public const string MEMBER_COUNT = "member_count";
			public const string MEMBER_MAX = "member_max";
			public const string GIFT_POINTS = "gift_points";
			public const string POWER_LIMIT = "power_limit";
			public const string LEVEL_LIMIT = "level_limit";
			public const string LEVEL = "level";
			public const string XP = "xp";
			public const string IS_PRIVATE = "is_private";
			/// <summary>
			/// The constant is named CREATOR_ID, but the server key is creator_uid; GetHighLord
			/// looks this value up as a member key.
			/// </summary>
			public const string CREATOR_ID = "creator_uid";
			public const string CHANNEL_ID = "channel_id";
			public const string FUND = "fund";
			public const string ANNOUNCEMENT = "announcement";
			public const string PUBLIC_MESSAGE = "public_message";
			public const string TECH_MARK = "tech_mark";
		}

		public long allianceId;
		public string allianceName = string.Empty;
		public string allianceAcronym = string.Empty;
		public string language = string.Empty;
		public int allianceSymbolCode;
		public long power;
		public int memberCount;
		public int memberMax;
		public long giftPoints;
		public long powerLimit;
		public int levelLimit;
		public int allianceLevel;
		public int xp;
		public long creatorId;
		public long channelId;
		public int allianceFund;
		public string announcement = string.Empty;
		public string publicMessage = string.Empty;
		public int techMark;

		/// <summary>
		/// Raw is_private value, filled by Decode through the int overload; isPirvate turns it into
		/// a bool.
		/// </summary>
		int _isPrivate;

		/// <summary>
		/// These containers are created along with the object, so they are never null unless a
		/// caller replaces them, and Decode never fills them.
		/// </summary>
		public AllianceMembersContainer members = new AllianceMembersContainer();
		public AllianceTradeContainer trades = new AllianceTradeContainer();
		public AllianceHelpContainer helps = new AllianceHelpContainer();
		public AllianceDiplomacyContainer diplomacy = new AllianceDiplomacyContainer();

		/// <summary>
		/// Only is_private 1 marks a private alliance.
		/// </summary>
		public bool isPirvate
		{
			get { return _isPrivate == 1; }
		}

		/// <summary>
		/// "[acronym] name".
		/// </summary>
		public string allianceFullName
		{
			// Example: acronym "ABC" with name "Wolves" gives "[ABC] Wolves"; an empty acronym
			// gives "[] Wolves".
			get { return string.Format("[{0}] {1}", allianceAcronym, allianceName); }
		}

		/// <summary>
		/// The leader is the alliance's creator; null when that member is not loaded.
		/// </summary>
		public AllianceMemberData GetHighLord()
		{
			return members.Get(creatorId);
		}

		/// <summary>
		/// The member acting as leader, or null when there is none.
		/// </summary>
		public AllianceMemberData GetTempHighLord()
		{
			// Returns the first member, in dictionary order, that holds the tempHighLord title; if
			// several hold it, which one comes back is not fixed.
			foreach (AllianceMemberData member in members.datas.Values)
			{
				if (member.title == DBDefine.AllianceMemberTitle.tempHighLord)
					return member;
			}
			return null;
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			// Short-circuits: a row that cannot be parsed never reaches the update time check, and
			// a rejected update time leaves every field as it was.
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;
			// Each |= still runs its UpdateData, because |= on bools does not short-circuit; ret
			// ends true if any call reported true.
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref allianceName);
			ret |= DatabaseTools.UpdateData(data, Params.ACRONYM, ref allianceAcronym);
			ret |= DatabaseTools.UpdateData(data, Params.LANGUAGE, ref language);
			ret |= DatabaseTools.UpdateData(data, Params.SYMBOL_CODE, ref allianceSymbolCode);
			ret |= DatabaseTools.UpdateData(data, Params.POWER, ref power);
			ret |= DatabaseTools.UpdateData(data, Params.MEMBER_COUNT, ref memberCount);
			ret |= DatabaseTools.UpdateData(data, Params.MEMBER_MAX, ref memberMax);
			ret |= DatabaseTools.UpdateData(data, Params.GIFT_POINTS, ref giftPoints);
			ret |= DatabaseTools.UpdateData(data, Params.POWER_LIMIT, ref powerLimit);
			ret |= DatabaseTools.UpdateData(data, Params.LEVEL_LIMIT, ref levelLimit);
			ret |= DatabaseTools.UpdateData(data, Params.LEVEL, ref allianceLevel);
			ret |= DatabaseTools.UpdateData(data, Params.XP, ref xp);
			ret |= DatabaseTools.UpdateData(data, Params.IS_PRIVATE, ref _isPrivate);
			ret |= DatabaseTools.UpdateData(data, Params.CREATOR_ID, ref creatorId);
			ret |= DatabaseTools.UpdateData(data, Params.CHANNEL_ID, ref channelId);
			ret |= DatabaseTools.UpdateData(data, Params.FUND, ref allianceFund);
			ret |= DatabaseTools.UpdateData(data, Params.ANNOUNCEMENT, ref announcement);
			ret |= DatabaseTools.UpdateData(data, Params.PUBLIC_MESSAGE, ref publicMessage);
			ret |= DatabaseTools.UpdateData(data, Params.TECH_MARK, ref techMark);
			// A false result here comes after CheckAndResetUpdateTime has already run, and that
			// check is not undone.
			return ret;
		}

		public static long GetAllianceId(object orgData)
		{
			Hashtable data;
			// Starts at 0 and only UpdateData can change it, so a row that cannot be parsed yields
			// 0.
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref id);
			return id;
		}
	}
}
