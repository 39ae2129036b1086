using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// Fills config rows from a table's Hashtable: "headers" lists the column names, and every other
/// key is a row's internal id (a whole number) holding the row's cells in header order. Each
/// field marked [Config(Name = …)] takes the cell of the column of that name; a field whose column
/// is missing keeps its default. A field named internalId takes the row's key.
/// </summary>
public class ConfigParse
{
	private const string HEADERS = "headers";

	private Dictionary<string, Func<object, object>> m_ParseFuncs = new Dictionary<string, Func<object, object>>();

	/// <summary>
	/// Registers the function that reads the columns whose attribute names this key.
	/// </summary>
	public void AddParseFunc(string key, Func<object, object> func)
	{
		m_ParseFuncs[key] = func;
	}

	/// <summary>
	/// All rows in the order of their internal ids.
	/// </summary>
	public void Parse<T>(Hashtable table, out List<T> list) where T : new()
	{
		list = new List<T>();
		foreach (KeyValuePair<long, T> row in ReadRows<T>(table))
		{
			list.Add(row.Value);
		}
	}

	/// <summary>
	/// All rows by internal id.
	/// </summary>
	public void Parse<T>(Hashtable table, out Dictionary<int, T> byInternalId) where T : new()
	{
		byInternalId = new Dictionary<int, T>();
		foreach (KeyValuePair<long, T> row in ReadRows<T>(table))
		{
			byInternalId.Add((int)row.Key, row.Value);
		}
	}

	/// <summary>
	/// Rows by the value of the field keyField and by internal id; a repeated key keeps the first
	/// row.
	/// </summary>
	public void Parse<T, K>(Hashtable table, string keyField, out Dictionary<K, T> byKey, out Dictionary<int, T> byInternalId) where T : new()
	{
		Dictionary<long, T> byLong;
		Parse(table, keyField, out byKey, out byLong);
		byInternalId = new Dictionary<int, T>();
		foreach (KeyValuePair<long, T> row in byLong)
		{
			byInternalId.Add((int)row.Key, row.Value);
		}
	}

	public void Parse<T, K>(Hashtable table, string keyField, out Dictionary<K, T> byKey, out Dictionary<long, T> byInternalId) where T : new()
	{
		byKey = new Dictionary<K, T>();
		byInternalId = new Dictionary<long, T>();
		FieldInfo key = typeof(T).GetField(keyField, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (key == null)
		{
			throw new ArgumentException(string.Format("{0} has no field {1}", typeof(T).Name, keyField));
		}
		foreach (KeyValuePair<long, T> row in ReadRows<T>(table))
		{
			if (byInternalId.ContainsKey(row.Key))
			{
				continue;
			}
			byInternalId.Add(row.Key, row.Value);
			object value = key.GetValue(row.Value);
			if (value != null && !byKey.ContainsKey((K)value))
			{
				byKey.Add((K)value, row.Value);
			}
		}
	}

	private List<KeyValuePair<long, T>> ReadRows<T>(Hashtable table) where T : new()
	{
		List<KeyValuePair<long, T>> rows = new List<KeyValuePair<long, T>>();
		if (table == null)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", typeof(T));
			return rows;
		}
		ArrayList headers = table[HEADERS] as ArrayList;
		if (headers == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", typeof(T));
			return rows;
		}

		List<KeyValuePair<FieldInfo, ConfigAttribute>> fields = new List<KeyValuePair<FieldInfo, ConfigAttribute>>();
		FieldInfo internalIdField = null;
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			ConfigAttribute attribute = Attribute.GetCustomAttribute(field, typeof(ConfigAttribute)) as ConfigAttribute;
			if (attribute != null)
			{
				fields.Add(new KeyValuePair<FieldInfo, ConfigAttribute>(field, attribute));
			}
			else if (string.Equals(field.Name, "internalId", StringComparison.OrdinalIgnoreCase))
			{
				internalIdField = field;
			}
		}

		foreach (DictionaryEntry entry in table)
		{
			long internalId;
			ArrayList cells = entry.Value as ArrayList;
			if (cells == null || !long.TryParse(entry.Key.ToString(), out internalId))
			{
				continue;
			}
			T row = new T();
			if (internalIdField != null)
			{
				internalIdField.SetValue(row, Convert.ChangeType(internalId, internalIdField.FieldType));
			}
			foreach (KeyValuePair<FieldInfo, ConfigAttribute> field in fields)
			{
				int index = headers.IndexOf(field.Value.Name);
				object cell = index >= 0 && index < cells.Count ? cells[index] : null;
				SetField(row, field.Key, field.Value, cell);
			}
			rows.Add(new KeyValuePair<long, T>(internalId, row));
		}
		rows.Sort((x, y) => x.Key.CompareTo(y.Key));
		return rows;
	}

	private void SetField(object row, FieldInfo field, ConfigAttribute attribute, object cell)
	{
		if ((attribute.CustomParse || attribute.IsArrayList) && cell is string && ((string)cell).Trim().Length == 0)
		{
			cell = null;
		}
		if (attribute.CustomParse && attribute.CustomType != null)
		{
			// The reader exists even for an empty cell, so callers never meet a null.
			ICustomParse custom = Activator.CreateInstance(attribute.CustomType) as ICustomParse;
			if (cell != null && custom != null)
			{
				custom.Parse(cell as string ?? JsonWriter.Serialize(cell));
			}
			field.SetValue(row, custom);
			return;
		}
		if (attribute.CustomParse && attribute.ParseFuncKey != null)
		{
			field.SetValue(row, m_ParseFuncs[attribute.ParseFuncKey](ReadNested(cell)));
			return;
		}
		if (attribute.IsArrayList)
		{
			ArrayList list = ReadNested(cell) as ArrayList ?? new ArrayList();
			if (attribute.NeedValueSort)
			{
				list.Sort();
			}
			field.SetValue(row, list);
			return;
		}
		if (cell == null)
		{
			return;
		}
		field.SetValue(row, ConvertCell(cell, field.FieldType));
	}

	/// <summary>
	/// A nested cell may come as JSON text or as the parsed table or list.
	/// </summary>
	private static object ReadNested(object cell)
	{
		string text = cell as string;
		if (text == null)
		{
			return cell;
		}
		text = text.Trim();
		if (text.StartsWith("{") || text.StartsWith("["))
		{
			return JsonReader.Deserialize(text, typeof(object));
		}
		return null;
	}

	/// <summary>
	/// Converts a cell to the field's type; numbers written as text read with the invariant
	/// culture, an empty text reads as zero, an enum reads by name or number.
	/// </summary>
	public static object ConvertCell(object cell, Type type)
	{
		if (cell.GetType() == type || (!(cell is IConvertible) && type.IsInstanceOfType(cell)))
		{
			return cell;
		}
		if (type == typeof(string))
		{
			return Convert.ToString(cell, CultureInfo.InvariantCulture);
		}
		string text = cell as string;
		if (type == typeof(string[]))
		{
			// A list column: a JSON list, or its items in one text split at commas.
			ArrayList items = cell as ArrayList ?? new ArrayList(text.Split(','));
			string[] values = new string[items.Count];
			for (int i = 0; i < items.Count; i++)
			{
				values[i] = Convert.ToString(items[i], CultureInfo.InvariantCulture).Trim();
			}
			return values;
		}
		if (type.IsEnum)
		{
			if (text != null)
			{
				long number;
				if (long.TryParse(text, out number))
				{
					return Enum.ToObject(type, number);
				}
				return Enum.Parse(type, text, true);
			}
			return Enum.ToObject(type, Convert.ToInt64(cell, CultureInfo.InvariantCulture));
		}
		if (type == typeof(bool))
		{
			if (text != null)
			{
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			}
			return Convert.ToDouble(cell, CultureInfo.InvariantCulture) != 0;
		}
		if (text != null)
		{
			if (text.Trim().Length == 0)
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(long) || type == typeof(int))
			{
				long whole;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
				{
					return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
				}
			}
			cell = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
	}
}
