/*
 * Decodes one player's user_info row into typed fields, including currencies and a settings table,
 * and builds portrait resource paths from the portrait number. Fields absent from a row keep their
 * previous values, so a partial row updates only what it carries. Decode returns true when any
 * field changed.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// One player as the "user_info" payload sends it; the table holds the current player and every
	/// other player the client has been told about.
	/// </summary>
	public class UserData : BaseData
	{
		public struct Params
		{
			public const string KEY = "user_info";
			public const string UID = "uid";
			public const string NAME = "name";
			public const string PORTRAIT = "portrait";
			public const string ALLIANCE_ID = "alliance_id";
			public const string CHANNEL_ID = "channel_id";
			public const string POWER = "power";
			public const string DRAGON_POWER = "dragon_power";
			public const string LANGUAGE = "language";
			public const string SIGNATURE = "signature";
			public const string VIP_POINT = "vip_point";
			public const string VIP_JOB_ID = "vip_job_id";
			public const string TROOPS_KILLED = "troops_killed";
			public const string TIMER_CHEST_TIME = "timer_chest_time";
			public const string SIGN_IN_TIME = "sign_in_time";
			public const string SIGN_IN_DAYS = "sign_in_days";
			public const string TUTORIAL_STEP = "tutorial_step";
			public const string SETTING = "setting";
			public const string GOLD = "gold";
			public const string HONOR = "honor";
			public const string STEEL = "steel";
			public const string ONLINE = "online";
		}

		/// <summary>
		/// Joined with the portrait number: portrait 3 gives "Texture/Hero/player_portrait_3".
		/// </summary>
		public const string PORTRAIT_PATH_PREFIX = "Texture/Hero/player_portrait_";
		public const string PORTRAIT_ICON_PATH_PREFIX = "Texture/Hero/Portrait_Icon/player_portrait_icon_";

		/// <summary>
		/// The player's currencies; they come in the same row as the other fields.
		/// </summary>
		public class Currency
		{
			public long gold;
			public long honor;
			public long steel;
		}

		public long uid;
		public string userName = string.Empty;
		public int portrait;
		public long allianceId;
		public long channelId;
		public long power;
		public long dragon_power;
		public string language = string.Empty;
		public string signature = string.Empty;
		public long vipPoint;
		public long vipJobId;
		public long troopsKilled;
		public bool online;
		/// <summary>
		/// Read through the int overload, so a fractional value is truncated toward zero.
		/// </summary>
		public int timeChestUpdateTime;
		/// <summary>
		/// When the player last took the daily sign-in reward (server seconds; 0 never).
		/// </summary>
		public long signInTime;
		public int signInDays;
		public string toturialStep = string.Empty;
		public Currency currency = new Currency();

		/// <summary>
		/// Replaced whole by the payload's table whenever the row holds a "setting" table; its keys
		/// are the setting ids as strings.
		/// </summary>
		Hashtable _setting = new Hashtable();

		public string PortraitPath
		{
			get { return BuildPortraitPath(portrait); }
		}

		public string PortraitIconPath
		{
			get { return GetPortraitIconPath(portrait); }
		}

		public static string BuildPortraitPath(int portrait)
		{
			return PORTRAIT_PATH_PREFIX + portrait;
		}

		public static string GetPortraitIconPath(int portrait)
		{
			return PORTRAIT_ICON_PATH_PREFIX + portrait;
		}

		/// <summary>
		/// Settings arrive as a table of setting id to 0 or 1, e.g. {"1": 1}.
		/// </summary>
		public bool IsSettingOn(int settingId)
		{
			// The lookup uses the id's string form because the payload's keys are strings, and an
			// int key 1 would not match "1".
			object value = _setting[settingId.ToString()];
			int on = 0;
			// A missing id, or a value that is not an integer, reads as off. E.g. {"1": 1} makes
			// IsSettingOn(1) true and IsSettingOn(2) false.
			return value != null && int.TryParse(value.ToString(), out on) && on != 0;
		}

		public bool Decode(object orgData, long updateTime)
		{
			Hashtable data;
			// When the base checks reject the payload or the update time, no field is touched and
			// false is returned.
			if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
				return false;

			// |= rather than || so that every field is still read after one has changed.
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref userName);
			ret |= DatabaseTools.UpdateData(data, Params.PORTRAIT, ref portrait);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
			ret |= DatabaseTools.UpdateData(data, Params.CHANNEL_ID, ref channelId);
			ret |= DatabaseTools.UpdateData(data, Params.POWER, ref power);
			ret |= DatabaseTools.UpdateData(data, Params.DRAGON_POWER, ref dragon_power);
			ret |= DatabaseTools.UpdateData(data, Params.LANGUAGE, ref language);
			ret |= DatabaseTools.UpdateData(data, Params.SIGNATURE, ref signature);
			ret |= DatabaseTools.UpdateData(data, Params.VIP_POINT, ref vipPoint);
			ret |= DatabaseTools.UpdateData(data, Params.VIP_JOB_ID, ref vipJobId);
			ret |= DatabaseTools.UpdateData(data, Params.TROOPS_KILLED, ref troopsKilled);
			ret |= DatabaseTools.UpdateData(data, Params.TIMER_CHEST_TIME, ref timeChestUpdateTime);
			ret |= DatabaseTools.UpdateData(data, Params.SIGN_IN_TIME, ref signInTime);
			ret |= DatabaseTools.UpdateData(data, Params.SIGN_IN_DAYS, ref signInDays);
			ret |= DatabaseTools.UpdateData(data, Params.TUTORIAL_STEP, ref toturialStep);
			// The settings table counts as a change whenever it is present, even if it equals the
			// old one.
			ret |= DatabaseTools.UpdateData(data, Params.SETTING, ref _setting);
			// The currencies come from the same flat row, not from a nested table.
			ret |= DatabaseTools.UpdateData(data, Params.GOLD, ref currency.gold);
			ret |= DatabaseTools.UpdateData(data, Params.HONOR, ref currency.honor);
			ret |= DatabaseTools.UpdateData(data, Params.STEEL, ref currency.steel);
			// online accepts true/false or a number, where nonzero means online.
			ret |= DatabaseTools.UpdateData(data, Params.ONLINE, ref online);
			return ret;
		}

		/// <summary>
		/// Returns 0 when the row is not a table or has no numeric uid.
		/// </summary>
		public static long GetUid(object orgData)
		{
			Hashtable data;
			// Starting from 0 means a uid of 0 in the payload also yields 0.
			long id = 0;
			if (CheckAndParseOrgData(orgData, out data))
				DatabaseTools.UpdateData(data, Params.UID, ref id);
			return id;
		}
	}
}
