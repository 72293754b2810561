// Stand-in for MiniJSON (a small JSON library), on System.Text.Json: objects become
// Dictionary<string,object>, arrays List<object>, whole numbers long, others double; Serialize
// escapes non-ASCII characters as \uXXXX. Text that is not JSON deserializes to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			switch (value)
			{
				case null: sb.Append("null"); break;
				case string s: WriteString(sb, s); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case IDictionary dict:
					sb.Append('{');
					bool first = true;
					foreach (DictionaryEntry entry in dict)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteString(sb, entry.Key.ToString());
						sb.Append(':');
						Write(sb, entry.Value);
					}
					sb.Append('}');
					break;
				case IList list:
					sb.Append('[');
					for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
					sb.Append(']');
					break;
				case char c: WriteString(sb, c.ToString()); break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
				// A decimal is written with its own digits here, while MiniJSON converts it to a
				// double first, so a long decimal keeps digits here that MiniJSON would round.
				case int _: case uint _: case long _: case sbyte _: case byte _: case short _: case ushort _: case ulong _: case decimal _:
					sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture)); break;
				default: WriteString(sb, value.ToString()); break;
			}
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
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
