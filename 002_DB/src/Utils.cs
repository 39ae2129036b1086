using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using I2.Loc;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

/// <summary>
/// Shared helpers: localization, number and time formats, JSON, object hierarchy and timed calls.
/// </summary>
public static class Utils
{
	static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region localization

	/// <summary>
	/// The text of a localization key in the current language; a key with no text reads as itself.
	/// </summary>
	public static string XLAT(string key)
	{
		return ScriptLocalization.Get(key, false);
	}

	/// <summary>Where the item icons (UI textures) are loaded from; callers append the icon's name.</summary>
	public static string GetUITextPath()
	{
		return "Texture/ItemIcons/";
	}

	#endregion

	#region tables and JSON

	/// <summary>A Hashtable from alternating keys and values: Hash("uid", 5, "name", "x").</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable result = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Utils.Hash: an odd number of arguments; the last key has no value");
			return result;
		}
		for (int i = 0; i < args.Length; i += 2)
		{
			result[args[i]] = args[i + 1];
		}
		return result;
	}

	public static string Object2Json(object obj)
	{
		return JsonWriter.Serialize(obj);
	}

	/// <summary>
	/// Parses JSON text: objects become Hashtable, arrays ArrayList (the only form the callers ask
	/// for, with useHashtable true). Empty text gives null.
	/// </summary>
	public static object Json2Object(string json, bool useHashtable)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		return JsonReader.Deserialize(json, typeof(object));
	}

	public static byte[] Json2ByteArray(string json)
	{
		return Encoding.UTF8.GetBytes(json);
	}

	public static string ByteArray2String(byte[] data)
	{
		if (data == null)
		{
			return null;
		}
		return Encoding.UTF8.GetString(data);
	}

	/// <summary>
	/// Unpacks a gzip body; data that does not start with the gzip header is handed back as it is.
	/// </summary>
	public static byte[] DecodeByGzip(byte[] data)
	{
		if (data == null || data.Length < 2 || data[0] != 0x1f || data[1] != 0x8b)
		{
			return data;
		}
		using (MemoryStream input = new MemoryStream(data))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			gzip.CopyTo(output);
			return output.ToArray();
		}
	}

	/// <summary>Appends the string as a JSON string literal: quoted, with quotes, backslashes and control characters escaped.</summary>
	public static void SerializeString(string str, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in str)
		{
			switch (c)
			{
				case '"':
					builder.Append("\\\"");
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				case '\b':
					builder.Append("\\b");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				default:
					if (c < ' ' || c > '~')
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4"));
					}
					else
					{
						builder.Append(c);
					}
					break;
			}
		}
		builder.Append('"');
	}

	#endregion

	#region numbers

	/// <summary>
	/// A number given as text with thousands separators: "1234567" gives "1,234,567", "-1234.5"
	/// gives "-1,234.5". Text that is no number is handed back as it is.
	/// </summary>
	public static string FormatThousands(string number)
	{
		if (string.IsNullOrEmpty(number))
		{
			return number;
		}
		long whole;
		if (long.TryParse(number, NumberStyles.Integer, Invariant, out whole))
		{
			return whole.ToString("#,0", Invariant);
		}
		double value;
		if (double.TryParse(number, NumberStyles.Float, Invariant, out value))
		{
			return value.ToString("#,0.##", Invariant);
		}
		return number;
	}

	/// <summary>
	/// A short form for large amounts: below 1,000 as it is, then thousands, millions and billions
	/// with one decimal, cut (not rounded) and dropped when zero: 1500 gives "1.5K", 2000000 gives "2M".
	/// </summary>
	public static string FormatShortThousands(long number)
	{
		long size = Math.Abs(number);
		if (size < 1000)
		{
			return number.ToString(Invariant);
		}
		string suffix;
		long unit;
		if (size < 1000000)
		{
			unit = 1000;
			suffix = "K";
		}
		else if (size < 1000000000)
		{
			unit = 1000000;
			suffix = "M";
		}
		else
		{
			unit = 1000000000;
			suffix = "B";
		}
		long tenths = size * 10 / unit;
		string text = (tenths / 10).ToString(Invariant);
		if (tenths % 10 != 0)
		{
			text += "." + (tenths % 10).ToString(Invariant);
		}
		return (number < 0 ? "-" : string.Empty) + text + suffix;
	}

	/// <summary>A whole number with thousands separators: 1234567 gives "1,234,567".</summary>
	public static string ConvertNumberToNormalString(long number)
	{
		return number.ToString("#,0", Invariant);
	}

	/// <summary>A number with thousands separators and at most three decimals, trailing zeros dropped: 12.5 gives "12.5".</summary>
	public static string ConvertNumberToNormalString3(double number)
	{
		return number.ToString("#,0.###", Invariant);
	}

	/// <summary>The number as text, zeros in front up to the given width: ZeroPad(7, 3) gives "007".</summary>
	public static string ZeroPad(int number, int width)
	{
		return number.ToString(Invariant).PadLeft(width, '0');
	}

	static readonly string[] RomanBelowTen = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };

	/// <summary>Roman numerals for the troop tiers 1 to 10; other numbers are written in digits.</summary>
	public static string GetRomaNumeralsBelowTen(int number)
	{
		if (number >= 1 && number < RomanBelowTen.Length)
		{
			return RomanBelowTen[number];
		}
		return number.ToString(Invariant);
	}

	#endregion

	#region time

	/// <summary>
	/// A countdown as "HH:MM:SS"; at a day or more "Nd HH:MM:SS", or with isShowTotalHour all hours
	/// in the hour field ("50:00:00"). Without show_sencond the seconds are left out. Negative
	/// times show as zero.
	/// </summary>
	public static string FormatTime(long seconds, bool isShowTotalHour = false, bool show_sencond = true)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		long days = seconds / 86400;
		long hours = seconds / 3600;
		string prefix = string.Empty;
		if (!isShowTotalHour && days > 0)
		{
			prefix = days.ToString(Invariant) + "d ";
			hours %= 24;
		}
		string text = prefix + hours.ToString("00", Invariant) + ":" + (seconds / 60 % 60).ToString("00", Invariant);
		if (show_sencond)
		{
			text += ":" + (seconds % 60).ToString("00", Invariant);
		}
		return text;
	}

	/// <summary>
	/// A duration in units, largest first, from the first unit that is not zero down to the
	/// seconds: 3725 gives "1h 2m 5s", 90061 gives "1d 1h 1m 1s". Negative times show as "0s".
	/// </summary>
	public static string FormatTime1(long seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		StringBuilder text = new StringBuilder();
		long[] parts = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
		string[] units = { "d", "h", "m", "s" };
		for (int i = 0; i < parts.Length; i++)
		{
			if (text.Length > 0 || parts[i] > 0 || i == parts.Length - 1)
			{
				if (text.Length > 0)
				{
					text.Append(' ');
				}
				text.Append(parts[i].ToString(Invariant)).Append(units[i]);
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// A duration by its two largest units, with part seconds counted as a whole second: 9000 gives
	/// "2h 30m", 90 gives "1m 30s", 86400 gives "1d 0h", 45 gives "45s".
	/// </summary>
	public static string ConvertSecsToString(double secs)
	{
		long seconds = secs > 0 ? (long)Math.Ceiling(secs) : 0;
		long[] parts = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
		string[] units = { "d", "h", "m", "s" };
		for (int i = 0; i < parts.Length - 1; i++)
		{
			if (parts[i] > 0)
			{
				return parts[i].ToString(Invariant) + units[i] + " " + parts[i + 1].ToString(Invariant) + units[i + 1];
			}
		}
		return seconds.ToString(Invariant) + "s";
	}

	/// <summary>A server timestamp (seconds since 1970, UTC) as local time.</summary>
	public static DateTime ServerTime2DateTime(long time)
	{
		return Epoch.AddSeconds(time).ToLocalTime();
	}

	/// <summary>A mail's timestamp as local date and time: "2024/03/05 09:07".</summary>
	public static string FormatTimeForMail(long time)
	{
		return ServerTime2DateTime(time).ToString("yyyy/MM/dd HH:mm", Invariant);
	}

	/// <summary>A timestamp as the local date: "2024/03/05".</summary>
	public static string FormatTimeYYYYMMDD(long time)
	{
		return ServerTime2DateTime(time).ToString("yyyy/MM/dd", Invariant);
	}

	/// <summary>
	/// How long ago a server timestamp was, on the server's clock, in its two largest units:
	/// "45sec ago", "3min 20sec ago", "2h 5min ago", "4d 1h ago" ("ago" is the id_ago term).
	/// </summary>
	public static string FormatTimeAgo(long time)
	{
		long seconds = NetServerTime.inst.ServerTimestamp - time;
		if (seconds < 0)
		{
			seconds = 0;
		}
		string ago = XLAT("id_ago");
		if (seconds < 60)
		{
			return string.Format("{0}sec {1}", seconds, ago);
		}
		if (seconds < 3600)
		{
			return string.Format("{0}min {1}sec {2}", seconds / 60, seconds % 60, ago);
		}
		if (seconds < 86400)
		{
			return string.Format("{0}h {1}min {2}", seconds / 3600, seconds % 3600 / 60, ago);
		}
		return string.Format("{0}d {1}h {2}", seconds / 86400, seconds % 86400 / 3600, ago);
	}

	#endregion

	#region text and colour

	/// <summary>The text cut to at most the given number of characters.</summary>
	public static string GetLimitStr(string text, int limit)
	{
		if (text == null || text.Length <= limit)
		{
			return text;
		}
		return text.Substring(0, limit);
	}

	/// <summary>The text without NGUI's markup: colours "[rrggbb]" and "[rrggbbaa]", "[-]", and the [b] [i] [u] [s] [sub] [sup] [url=...] tags.</summary>
	public static string RemoveBBCode(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return System.Text.RegularExpressions.Regex.Replace(text,
			@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?url(?:=[^\]]*)?|c|/c)\]", string.Empty);
	}

	/// <summary>A colour from 0xRRGGBB, fully opaque.</summary>
	public static Color GetColorFromHex(uint hex)
	{
		return new Color(((hex >> 16) & 0xff) / 255f, ((hex >> 8) & 0xff) / 255f, (hex & 0xff) / 255f, 1f);
	}

	/// <summary>A colour as 0xRRGGBB.</summary>
	public static uint GetRGBFromColor32(Color32 color)
	{
		return ((uint)color.r << 16) | ((uint)color.g << 8) | color.b;
	}

	/// <summary>The text in NGUI colour markup: "[rrggbb]text[-]".</summary>
	public static string GetColoredString(string text, Color32 color)
	{
		return "[" + GetRGBFromColor32(color).ToString("x6") + "]" + text + "[-]";
	}

	public static void SetClipboardText(string text)
	{
		GUIUtility.systemCopyBuffer = text;
	}

	/// <summary>
	/// The first benefit of a config row in one line, its name and its signed value (e.g. "Troop
	/// Attack +5%"); empty when the row has none.
	/// </summary>
	public static string GetBenefitsOneDesc(Benefits benefits)
	{
		List<Benefits.BenefitValuePair> pairs = benefits.GetBenefitsPairs();
		if (pairs.Count == 0 || pairs[0].propertyDefinition == null)
		{
			return string.Empty;
		}
		return pairs[0].propertyDefinition.ConvertToDisplayString(pairs[0].value, true);
	}

	/// <summary>
	/// A benefit's value as its format shows it, signed: "+12.5%" (a fraction shown in percent),
	/// "+30s", "+1,200", and for a yes/no benefit "+1" or "+0".
	/// </summary>
	public static string GetBenefitValueString(PropertyDefinition.FormatType format, double value)
	{
		string sign = value < 0 ? "-" : "+";
		double size = Math.Abs(value);
		switch (format)
		{
			case PropertyDefinition.FormatType.Percent:
				return sign + (size * 100).ToString("#,0.##", Invariant) + "%";
			case PropertyDefinition.FormatType.Seconds:
				return sign + size.ToString("#,0.##", Invariant) + "s";
			case PropertyDefinition.FormatType.Boolean:
				return sign + (value != 0 ? "1" : "0");
			default:
				return sign + ((long)Math.Round(size)).ToString("#,0", Invariant);
		}
	}

	/// <summary>The job kind of a boost's run: the peace shield's own JOB_PEACE_SHIELD, else JobEvent "JOB_BOOST_" and the type in
	/// capitals; JOB_UNKNOWN when there is none.</summary>
	public static JobEvent BoostType2JobEvent(BoostType type)
	{
		if (type == BoostType.peaceshield)
		{
			return JobEvent.JOB_PEACE_SHIELD;
		}
		JobEvent jobEvent;
		if (Enum.TryParse("JOB_BOOST_" + type.ToString().ToUpperInvariant(), out jobEvent))
		{
			return jobEvent;
		}
		return JobEvent.JOB_UNKNOWN;
	}

	/// <summary>True while a boost of that type runs: its job (BoostType2JobEvent) is there and not over.</summary>
	public static bool CheckBoostIsStart(BoostType type)
	{
		JobHandle job = JobManager.Instance.GetSingleJobByClass(BoostType2JobEvent(type));
		return job != null && !job.IsFinished();
	}

	/// <summary>Shows a gold price on the label, with thousands separators.</summary>
	public static void SetPriceToLabel(UILabel label, int price)
	{
		label.text = ConvertNumberToNormalString(price);
	}

	/// <summary>
	/// The sprite of a bookmark's type: "icon_bookmark_alliance", "icon_bookmark_enemy",
	/// "icon_bookmark_landmark"; the plain "icon_bookmark" for any other type.
	/// </summary>
	public static string GetIconSpriteName(int bookmarkType)
	{
		switch ((DB.Bookmark.Type)bookmarkType)
		{
			case DB.Bookmark.Type.TYPE_ALLIANCE:
				return "icon_bookmark_alliance";
			case DB.Bookmark.Type.TYPE_ENEMY:
				return "icon_bookmark_enemy";
			case DB.Bookmark.Type.TYPE_LANDMARK:
				return "icon_bookmark_landmark";
			default:
				return "icon_bookmark";
		}
	}

	#endregion

	#region map

	/// <summary>
	/// Asks the server again for the map block that holds the location, as the map does when the
	/// block comes into view, so that its tiles show their current state.
	/// </summary>
	public static void RefreshBlock(Coordinate location)
	{
		if (location.K <= 0)
		{
			return;
		}
		ArrayList block = new ArrayList();
		block.Add(location.K);
		block.Add(BlockData.CalculateBlockID(location.X, location.Y));
		ArrayList enter = new ArrayList();
		enter.Add(block);
		Hashtable request = new Hashtable();
		request["leave"] = new ArrayList();
		request["enter"] = enter;
		request["city_id"] = PlayerData.inst.cityId;
		MessageHub.inst.GetPortByAction(PortType.MAP_ENTER_KINGDOMBLOCK).SendLoader(request, null, true, true);
	}

	#endregion

	#region tips

	/// <summary>Tells the player that the gold is not enough (the toast_gold_not_enough toast).</summary>
	public static void ShowNotEnoughGoldTip()
	{
		UI.UIManager.inst.toast.Show(XLAT("toast_gold_not_enough"));
	}

	/// <summary>The gold store is on once the payment service has listed its products (PaymentManager.IsReady).</summary>
	public static bool IsIAPStoreEnabled
	{
		get { return PaymentManager.Instance.IsReady; }
	}

	/// <summary>Opens the gold store (IAPStoreDialog).</summary>
	public static void ShowIAPStore()
	{
		UI.UIManager.inst.OpenDlg("IAP/IAPStoreDialog", null, true, true, true);
	}

	/// <summary>Tells the player that a feature is not there yet (the toast_coming_soon toast).</summary>
	public static void PopUpCommingSoon()
	{
		UI.UIManager.inst.toast.Show(XLAT("toast_coming_soon"));
	}

	/// <summary>Offers the first package that the player can buy (IAPBuyConfirmPopup); nothing when none can be bought.</summary>
	public static void ShowRecommendedIAPPackagePopup()
	{
		IAPStorePackage package = IAPStorePackagePayload.Instance.GetFirstAvailablePackage();
		if (package != null)
		{
			UI.UIManager.inst.OpenPopup("IAPBuyConfirmPopup", new IAPBuyConfirmPopup.Parameter() { package = package });
		}
	}

	/// <summary>Whether the player took the daily sign-in reward on the server's current day.</summary>
	public static bool IsSignedIn()
	{
		DB.UserData userData = PlayerData.inst.userData;
		return userData != null && userData.signInTime > 0 && NetServerTime.inst.IsToday(userData.signInTime);
	}

	/// <summary>How many days of the sign-in week the player has taken; 0 before the first.</summary>
	public static int GetSignInDays()
	{
		DB.UserData userData = PlayerData.inst.userData;
		return userData == null ? 0 : userData.signInDays;
	}

	#endregion

	#region alliance

	/// <summary>Whether the player is the alliance leader, who wears the rank 5 crown; false outside an alliance.</summary>
	public static bool IsR5Member()
	{
		DB.AllianceData allianceData = PlayerData.inst.allianceData;
		if (allianceData == null || allianceData.members == null)
		{
			return false;
		}
		DB.AllianceMemberData member = allianceData.members.Get(PlayerData.inst.uid);
		return member != null && member.title == (int)AllianceManager.MemberTitle.leader;
	}

	#endregion

	#region city

	/// <summary>
	/// The most defense the city's walls hold: the walls building's first benefit at the city's
	/// highest walls level; 0 without walls.
	/// </summary>
	public static double GetWallDefenceLimit()
	{
		BuildingInfo info = ConfigManager.inst.DB_Building.GetData("walls", CityManager.inst.GetHighestBuildingLevelFor("walls"));
		return info != null ? info.Benefit_Value_1 : 0;
	}

	#endregion

	#region dragon and quests

	/// <summary>The text of the dragon's tendency: its row of the tendency table's localization; empty for a tendency without a row.</summary>
	public static string GetDragonTendencyDesc(DB.DragonData dragonData)
	{
		ConfigDragonTendencyBoostInfo info = ConfigManager.inst.DB_ConfigDragonTendencyBoost.GetData(dragonData.tendency);
		return info == null ? string.Empty : XLAT(info.localization);
	}

	/// <summary>What the quest screens show of a quest: the empire quest's own present, or one made for a timer quest.</summary>
	public static BasePresent GetBasePresentByQuestID(long questId)
	{
		DB.QuestData2 quest = DB.DBManager.inst.DB_Quest.Get(questId);
		return quest != null ? quest.Present : BasePresent.Create(0, questId);
	}

	#endregion

	#region objects

	/// <summary>
	/// A copy of the object under the given parent, or beside the original when no parent is given,
	/// keeping the original's name and local position, rotation and scale.
	/// </summary>
	public static GameObject DuplicateGOB(GameObject original, Transform parent = null)
	{
		if (original == null)
		{
			return null;
		}
		GameObject copy = UnityEngine.Object.Instantiate(original);
		copy.name = original.name;
		copy.transform.parent = parent != null ? parent : original.transform.parent;
		copy.transform.localPosition = original.transform.localPosition;
		copy.transform.localRotation = original.transform.localRotation;
		copy.transform.localScale = original.transform.localScale;
		return copy;
	}

	public static void SetLPX(GameObject go, float x)
	{
		Vector3 p = go.transform.localPosition;
		go.transform.localPosition = new Vector3(x, p.y, p.z);
	}

	public static void SetLPY(GameObject go, float y)
	{
		Vector3 p = go.transform.localPosition;
		go.transform.localPosition = new Vector3(p.x, y, p.z);
	}

	public static void SetLSX(GameObject go, float x)
	{
		Vector3 s = go.transform.localScale;
		go.transform.localScale = new Vector3(x, s.y, s.z);
	}

	/// <summary>Puts the object and everything under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	/// <summary>The first object of that name under the object, searched depth first; null if none.</summary>
	public static GameObject FindChild(GameObject go, string name)
	{
		Transform found = SearchHierarchyForBone(go.transform, name, false);
		return found != null && found != go.transform ? found.gameObject : null;
	}

	/// <summary>
	/// The transform of that name in the hierarchy from root down (root included), depth first;
	/// null if none. With ignoreCase the names are compared without regard to case.
	/// </summary>
	public static Transform SearchHierarchyForBone(Transform root, string name, bool ignoreCase)
	{
		if (string.Compare(root.name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
		{
			return root;
		}
		foreach (Transform child in root)
		{
			Transform found = SearchHierarchyForBone(child, name, ignoreCase);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>The nearest of the transform's ancestors (itself included) with that name; null if none.</summary>
	public static Transform HasParentByName(Transform transform, string name)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t.name == name)
			{
				return t;
			}
		}
		return null;
	}

	/// <summary>The first active object of that component type in the scene.</summary>
	public static T FindClass<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>A type of the game by its full name; null if there is none.</summary>
	public static Type GetType(string className)
	{
		return Assembly.GetExecutingAssembly().GetType(className);
	}

	#endregion

	#region geometry and layout

	/// <summary>
	/// How far along dir (from origin) the sphere of that center and radius is reached within one
	/// step: 0 when origin is already inside it, the distance when it is reached within the step,
	/// -1 when it is not (too far, beside the line or behind).
	/// </summary>
	public static float LineToSphereTest(Vector3 origin, Vector3 dir, float step, Vector3 center, float radius)
	{
		Vector3 toCenter = center - origin;
		float distanceSq = Vector3.Dot(toCenter, toCenter);
		if (distanceSq <= radius * radius)
		{
			return 0f;
		}
		Vector3 d = dir.normalized;
		float along = Vector3.Dot(toCenter, d);
		float disc = along * along - (distanceSq - radius * radius);
		if (disc < 0f)
		{
			return -1f;
		}
		float hit = along - Mathf.Sqrt(disc);
		if (hit <= 0f || hit > step)
		{
			return -1f;
		}
		return hit;
	}

	/// <summary>
	/// The signed angle in degrees from dirA to dirB seen around the axis (both are first flattened
	/// onto the plane across the axis); positive turns the way of the axis by the left-hand rule.
	/// </summary>
	public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
	{
		float axisSq = Vector3.Dot(axis, axis);
		dirA = dirA - axis * (Vector3.Dot(dirA, axis) / axisSq);
		dirB = dirB - axis * (Vector3.Dot(dirB, axis) / axisSq);
		float angle = Vector3.Angle(dirA, dirB);
		return Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0f ? -angle : angle;
	}

	/// <summary>
	/// Slows the velocity down over dt seconds and gives the way moved meanwhile: the velocity keeps
	/// the fraction damping of itself every 1/strength seconds, decaying smoothly in between.
	/// </summary>
	public static Vector3 Dampen(ref Vector3 velocity, float damping, float strength, float dt)
	{
		float rate = -Mathf.Log(damping) * strength;
		float keep = Mathf.Exp(-rate * dt);
		Vector3 moved = velocity * ((1f - keep) / rate);
		velocity = velocity * keep;
		return moved;
	}

	/// <summary>Fills positions with count points in a line from start, each gapX and gapY on from the one before.</summary>
	public static void ArrangePosition(Vector3 start, int count, float gapX, float gapY, ref List<Vector3> positions)
	{
		positions.Clear();
		for (int i = 0; i < count; i++)
		{
			positions.Add(new Vector3(start.x + i * gapX, start.y + i * gapY, start.z));
		}
	}

	/// <summary>
	/// Fills positions with count points in two columns from start: columns gapX apart, each row
	/// gapY on from the one before (a negative gapY goes down).
	/// </summary>
	public static void ArrangePositionMode1(Vector3 start, int count, float gapX, float gapY, ref List<Vector3> positions)
	{
		positions.Clear();
		for (int i = 0; i < count; i++)
		{
			positions.Add(new Vector3(start.x + (i % 2) * gapX, start.y + (i / 2) * gapY, start.z));
		}
	}

	/// <summary>
	/// Fills positions with count points in rows of at most perLine, each row centred on start's x,
	/// the first at start's y and each further row gapY below; points in a row are gapX apart.
	/// </summary>
	public static void ArrangePositionMode2(Vector3 start, int count, float gapX, float gapY, ref List<Vector3> positions, int perLine)
	{
		positions.Clear();
		if (perLine < 1)
		{
			perLine = 1;
		}
		for (int i = 0; i < count; i++)
		{
			int row = i / perLine;
			int inRow = Math.Min(perLine, count - row * perLine);
			float x = start.x + ((i % perLine) - (inRow - 1) * 0.5f) * gapX;
			positions.Add(new Vector3(x, start.y - row * gapY, start.z));
		}
	}

	/// <summary>The length of a scroll view's visible area along its movement (width, or height for a vertical one).</summary>
	public static float GetScrollViewSize(UIScrollView scroll)
	{
		Vector4 clip = scroll.panel.finalClipRegion;
		return scroll.movement == UIScrollView.Movement.Vertical ? clip.w : clip.z;
	}

	/// <summary>
	/// How much of a horizontal scroll view's content lies outside its visible area: x beyond the
	/// left edge, y beyond the right edge (0 when none).
	/// </summary>
	public static Vector2 GetScrollViewCurrentContentSize(UIScrollView scroll)
	{
		Vector4 clip = scroll.panel.finalClipRegion;
		Bounds content = scroll.bounds;
		float left = clip.x - clip.z * 0.5f;
		float right = clip.x + clip.z * 0.5f;
		return new Vector2(Mathf.Max(0f, left - content.min.x), Mathf.Max(0f, content.max.x - right));
	}

	#endregion

	#region timed calls

	/// <summary>The hidden object that runs the coroutines of the timed calls.</summary>
	class Runner : MonoBehaviour
	{
	}

	static Runner runner;

	static Runner GetRunner()
	{
		if (runner == null)
		{
			GameObject go = new GameObject("Utils");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner;
	}

	/// <summary>Calls the action once the seconds have passed in game time; StopCoroutine cancels it.</summary>
	public static Coroutine ExecuteInSecs(float secs, Action action)
	{
		return GetRunner().StartCoroutine(CallAfter(new WaitForSeconds(secs), action));
	}

	/// <summary>Calls the action at the end of this frame.</summary>
	public static void ExecuteAtTheEndOfFrame(Action action)
	{
		GetRunner().StartCoroutine(CallAfter(new WaitForEndOfFrame(), action));
	}

	static IEnumerator CallAfter(object wait, Action action)
	{
		yield return wait;
		if (action != null)
		{
			action();
		}
	}

	/// <summary>Cancels a call that ExecuteInSecs started; null is ignored.</summary>
	public static void StopCoroutine(Coroutine routine)
	{
		if (routine != null && runner != null)
		{
			runner.StopCoroutine(routine);
		}
	}

	#endregion
}
