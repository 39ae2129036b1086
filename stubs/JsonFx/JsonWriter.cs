// Stand-in for JsonFx's JsonWriter (Pathfinding.Serialization.JsonFx): writes a value as JSON text.
// Dictionaries (Hashtable, Dictionary<,>) become objects keyed by the keys' text, other collections
// arrays, enums their names, and any other class or struct an object of its public fields and of
// its public properties that can be both read and written.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
				return;
			}
			if (value is string || value is char || value is Enum)
			{
				WriteString(sb, value.ToString());
				return;
			}
			if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
				return;
			}
			if (value is float)
			{
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (value is double)
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
			{
				sb.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
				return;
			}
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dictionary)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					Write(sb, entry.Value);
				}
				sb.Append('}');
				return;
			}
			IEnumerable items = value as IEnumerable;
			if (items != null)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in items)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
				return;
			}
			WriteMembers(sb, value);
		}

		static void WriteMembers(StringBuilder sb, object value)
		{
			Type type = value.GetType();
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(sb, field.Name);
				sb.Append(':');
				Write(sb, field.GetValue(value));
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length != 0)
					continue;
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(sb, property.Name);
				sb.Append(':');
				Write(sb, property.GetValue(value));
			}
			sb.Append('}');
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
