/*
 * Checks a server payload's shape and time, then copies single fields into typed members. Each
 * UpdateData overload reads data[key], converts it with the invariant culture, and writes through
 * the ref only when the value differs, so callers OR the results to learn whether a row changed
 * anything.
 */
using System;
using System.Collections;
using System.Globalization;

namespace DB
{
	/// <summary>
	/// Reads fields of a server payload row. UpdateData leaves the field as it is when the key is
	/// missing, null or unparsable, and returns true only when the stored value differs.
	/// </summary>
	public static class DatabaseTools
	{
		public static bool CheckAndParseOrgData(object orgData, out Hashtable inData)
		{
			inData = orgData as Hashtable;
			return inData != null;
		}

		public static bool CheckAndParseOrgData(object orgData, out ArrayList inData)
		{
			inData = orgData as ArrayList;
			return inData != null;
		}

		/// <summary>
		/// A payload time is accepted when it is not negative; the per-row comparison against the
		/// stored time lives in BaseData.
		/// </summary>
		public static bool CheckUpdateTime(Hashtable inData, long updateTime)
		{
			return updateTime >= 0;
		}

		public static bool CheckUpdateTime(ICollection inData, long updateTime)
		{
			return updateTime >= 0;
		}

		/// <summary>
		/// Unlike CheckUpdateTime, these also require the collection to be non-null.
		/// </summary>
		public static bool CheckModifyTime(Hashtable inData, long modifyTime)
		{
			return inData != null && modifyTime >= 0;
		}

		public static bool CheckModifyTime(ICollection inData, long modifyTime)
		{
			return inData != null && modifyTime >= 0;
		}

		/// <summary>
		/// The &amp;&amp; stops at a payload of the wrong type, and inData is then left null.
		/// </summary>
		public static bool CheckOrgDataAndUpdateTime(object orgData, long updateTime, out Hashtable inData)
		{
			return CheckAndParseOrgData(orgData, out inData) && CheckUpdateTime(inData, updateTime);
		}

		public static bool CheckOrgDataAndUpdateTime(object orgData, long updateTime, out ArrayList inData)
		{
			return CheckAndParseOrgData(orgData, out inData) && CheckUpdateTime(inData, updateTime);
		}

		public static bool CheckOrgDataAndModifyTime(object orgData, long modifyTime, out Hashtable inData)
		{
			return CheckAndParseOrgData(orgData, out inData) && CheckModifyTime(inData, modifyTime);
		}

		public static bool CheckOrgDataAndModifyTime(object orgData, long modifyTime, out ArrayList inData)
		{
			return CheckAndParseOrgData(orgData, out inData) && CheckModifyTime(inData, modifyTime);
		}

		public static bool UpdateData(Hashtable data, string key, ref string value)
		{
			// Any non-null value is taken through ToString, so a number 5 becomes "5".
			if (data == null || !data.ContainsKey(key) || data[key] == null)
				return false;
			string newValue = data[key].ToString();
			if (newValue == value)
				return false;
			value = newValue;
			return true;
		}

		public static bool UpdateData(Hashtable data, string key, ref int value)
		{
			double parsed;
			if (!TryGetNumber(data, key, out parsed))
				return false;
			// The cast truncates toward zero: "3.9" gives 3 and "-2.5" gives -2.
			int newValue = (int)parsed;
			if (newValue == value)
				return false;
			value = newValue;
			return true;
		}

		public static bool UpdateData(Hashtable data, string key, ref long value)
		{
			long newValue;
			object raw = data == null ? null : data[key];
			if (raw == null)
				return false;
			// Whole numbers are parsed as long first, so large ids keep every digit;
			// 9007199254740993 would come back off by one through a double. Only text that is not
			// a plain integer, such as "12.7", falls back to the double path, where it is
			// truncated to 12.
			if (!long.TryParse(raw.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out newValue))
			{
				double parsed;
				if (!TryGetNumber(data, key, out parsed))
					return false;
				newValue = (long)parsed;
			}
			if (newValue == value)
				return false;
			value = newValue;
			return true;
		}

		public static bool UpdateData(Hashtable data, string key, ref float value)
		{
			double parsed;
			if (!TryGetNumber(data, key, out parsed))
				return false;
			float newValue = (float)parsed;
			// The comparison uses the value after rounding to float, so a value that differs only
			// beyond float precision reports no change.
			if (newValue == value)
				return false;
			value = newValue;
			return true;
		}

		public static bool UpdateData(Hashtable data, string key, ref double value)
		{
			double parsed;
			if (!TryGetNumber(data, key, out parsed))
				return false;
			if (parsed == value)
				return false;
			value = parsed;
			return true;
		}

		/// <summary>
		/// Accepts true/false and numbers, where any nonzero number is true.
		/// </summary>
		public static bool UpdateData(Hashtable data, string key, ref bool value)
		{
			object raw = data == null ? null : data[key];
			if (raw == null)
				return false;
			bool newValue;
			// bool.TryParse accepts "True" or "false" in any case. Anything else goes through
			// TryGetNumber, so "2" gives true and "0" gives false.
			if (!bool.TryParse(raw.ToString(), out newValue))
			{
				double parsed;
				if (!TryGetNumber(data, key, out parsed))
					return false;
				newValue = parsed != 0;
			}
			if (newValue == value)
				return false;
			value = newValue;
			return true;
		}

		/// <summary>
		/// Tables and lists are taken as they are; the row counts as changed whenever the key holds
		/// one.
		/// </summary>
		public static bool UpdateData(Hashtable data, string key, ref Hashtable value)
		{
			// The payload's own table is stored by reference, not copied.
			Hashtable newValue = data == null ? null : data[key] as Hashtable;
			if (newValue == null)
				return false;
			value = newValue;
			return true;
		}

		public static bool UpdateData(Hashtable data, string key, ref ArrayList value)
		{
			ArrayList newValue = data == null ? null : data[key] as ArrayList;
			if (newValue == null)
				return false;
			value = newValue;
			return true;
		}

		static bool TryGetNumber(Hashtable data, string key, out double number)
		{
			number = 0;
			object raw = data == null ? null : data[key];
			if (raw == null)
				return false;
			// A boxed bool maps to 1 or 0, which lets the numeric overloads accept true and false.
			if (raw is bool)
			{
				number = (bool)raw ? 1 : 0;
				return true;
			}
			// NumberStyles.Float with the invariant culture accepts "1.5" and "1e3" but rejects
			// "1,5".
			return double.TryParse(raw.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
	}
}
