// Stand-in for the maker's JSON plugin (Zenmetor.Utils.EW3Json): decodes JSON text to Hashtable,
// ArrayList, double, string, bool and null, and encodes those (and other numbers) back to text.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Zenmetor.Utils
{
	public static class EW3Json
	{
		/// <summary>The value the text holds, or null when it is not JSON.</summary>
		public static object jsonDecode(string json)
		{
			if (json == null) return null;
			int i = 0;
			try
			{
				object value = ReadValue(json, ref i);
				SkipSpace(json, ref i);
				return i == json.Length ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
		}

		public static string jsonEncode(object value)
		{
			var sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		private static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		private static object ReadValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				var table = new Hashtable();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == '}') { i++; return table; }
				while (true)
				{
					SkipSpace(s, ref i);
					string key = ReadString(s, ref i);
					SkipSpace(s, ref i);
					if (s[i++] != ':') throw new FormatException();
					table[key] = ReadValue(s, ref i);
					SkipSpace(s, ref i);
					if (s[i] == ',') { i++; continue; }
					if (s[i++] != '}') throw new FormatException();
					return table;
				}
			}
			if (c == '[')
			{
				var list = new ArrayList();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == ']') { i++; return list; }
				while (true)
				{
					list.Add(ReadValue(s, ref i));
					SkipSpace(s, ref i);
					if (s[i] == ',') { i++; continue; }
					if (s[i++] != ']') throw new FormatException();
					return list;
				}
			}
			if (c == '"') return ReadString(s, ref i);
			if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
			if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
			if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static string ReadString(string s, ref int i)
		{
			if (s[i++] != '"') throw new FormatException();
			var sb = new StringBuilder();
			while (s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				c = s[i++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(c); break;
				}
			}
			i++;
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object value)
		{
			if (value == null) sb.Append("null");
			else if (value is string || value is char || value is Enum) WriteString(sb, value.ToString());
			else if (value is bool) sb.Append((bool)value ? "true" : "false");
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, e.Key.ToString());
					sb.Append(':');
					Write(sb, e.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object e in (IEnumerable)value)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, e);
				}
				sb.Append(']');
			}
			else sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
		}

		private static void WriteString(StringBuilder sb, string s)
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
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
