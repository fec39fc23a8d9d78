using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON object: a key/value table that parses from and serializes to text. Nested objects are
/// held as JSON, arrays as object[], strings as string, whole numbers as int (long when they do not
/// fit), other numbers as double. The getters convert leniently (a number given as a string, a bool
/// given as 0/1 or "true") and answer the default when the key is missing or cannot be converted.
/// </summary>
public class JSON
{
	private Dictionary<string, object> m_fields = new Dictionary<string, object>();

	public Dictionary<string, object> fields
	{
		get { return m_fields; }
		// A null assignment becomes an empty table, so m_fields is never null and the getters need
		// no null check.
		set { m_fields = value ?? new Dictionary<string, object>(); }
	}

	/// <summary>
	/// The object as JSON text. Setting it replaces every field; empty or broken text leaves the
	/// object empty.
	/// </summary>
	public string serialized
	{
		get { return SerializeAny(this); }
		set
		{
			// Cleared before parsing, so broken text leaves no old fields behind.
			m_fields = new Dictionary<string, object>();
			if (string.IsNullOrEmpty(value))
				return;
			try
			{
				JSON parsed = new Parser(value).ParseRoot() as JSON;
				// A root that is not an object, e.g. "[1,2]" or "5", is dropped and the object
				// stays empty.
				if (parsed != null)
					m_fields = parsed.m_fields;
			}
			catch (Exception e)
			{
				// Parse errors are logged and swallowed; the caller only sees an empty object.
				DebugSystem.LogWarning("JSON: cannot parse text (" + e.Message + ")");
			}
		}
	}

	public object this[string key]
	{
		get
		{
			object value;
			return m_fields.TryGetValue(key, out value) ? value : null;
		}
		set { m_fields[key] = value; }
	}

	public override string ToString()
	{
		return serialized;
	}

	#region Getters
	public string ToString(string key, string def = "")
	{
		object value;
		if (!m_fields.TryGetValue(key, out value) || value == null)
			return def;
		// Strings must be matched before the IEnumerable branch below, or they would be written as
		// JSON text.
		if (value is string)
			return (string)value;
		if (value is bool)
			return (bool)value ? "true" : "false";
		// Chars and enums skip this branch and reach value.ToString(), which gives the char or the
		// enum name.
		if (value is IConvertible && !(value is char) && !(value is Enum))
			return ((IConvertible)value).ToString(CultureInfo.InvariantCulture);
		if (value is JSON || value is IDictionary || value is IEnumerable)
			return SerializeAny(value);
		return value.ToString();
	}

	/// <summary>
	/// The nested object under key; an empty JSON when the key is missing or holds no object.
	/// </summary>
	public JSON ToJSON(string key)
	{
		object value;
		if (m_fields.TryGetValue(key, out value))
		{
			JSON json = AsJSON(value);
			if (json != null)
				return json;
		}
		return new JSON();
	}

	/// <summary>
	/// The array under key with each element converted to T; an empty array when the key is
	/// missing. Elements that cannot be converted become default(T).
	/// </summary>
	public T[] ToArray<T>(string key)
	{
		object value;
		if (!m_fields.TryGetValue(key, out value) || value == null)
			return new T[0];
		object converted = ConvertValue(value, typeof(T[]));
		return converted as T[] ?? new T[0];
	}

	public bool ToBoolean(string key, bool def = false)
	{
		return Get(key, def);
	}

	public int ToInt(string key, int def = 0)
	{
		return Get(key, def);
	}

	public long ToLong(string key, long def = 0)
	{
		return Get(key, def);
	}

	public float ToFloat(string key, float def = 0f)
	{
		return Get(key, def);
	}

	public double ToDouble(string key, double def = 0)
	{
		return Get(key, def);
	}

	private T Get<T>(string key, T def)
	{
		object value;
		if (!m_fields.TryGetValue(key, out value) || value == null)
			return def;
		object converted = ConvertValue(value, typeof(T));
		return converted is T ? (T)converted : def;
	}
	#endregion

	#region Conversion
	private static JSON AsJSON(object value)
	{
		// A stored JSON is returned as the same instance, so edits to it change this object; a
		// dictionary is copied below, so edits to that copy do not.
		if (value is JSON)
			return (JSON)value;
		if (value is IDictionary)
		{
			JSON json = new JSON();
			foreach (DictionaryEntry entry in (IDictionary)value)
				json.m_fields[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
			return json;
		}
		string text = value as string;
		// Text starting with "{" is parsed; broken text gives an empty JSON, not null.
		if (text != null && text.TrimStart().StartsWith("{"))
		{
			JSON json = new JSON();
			json.serialized = text;
			return json;
		}
		return null;
	}

	/// <summary>
	/// Converts a stored value to the type asked for, or answers null when it cannot.
	/// </summary>
	private static object ConvertValue(object value, Type type)
	{
		if (value == null)
			return null;
		if (type.IsInstanceOfType(value) && !(type.IsArray && value is string))
			return value;
		if (type == typeof(JSON))
			return AsJSON(value);
		if (type == typeof(string))
		{
			// Reuses the string getter, so nested objects and arrays come back as JSON text.
			JSON holder = new JSON();
			holder.m_fields["v"] = value;
			return holder.ToString("v", null);
		}
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			IEnumerable items = value as IEnumerable;
			if (value is string)
			{
				// An array sent as text, e.g. "[1,2]".
				string text = ((string)value).Trim();
				items = text.StartsWith("[") ? new Parser(text).ParseRoot() as IEnumerable : null;
			}
			// A dictionary is IEnumerable too; without this check its entries would become
			// elements.
			if (items == null || value is IDictionary || value is JSON)
				return null;
			Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
			foreach (object item in items)
			{
				object converted = ConvertValue(item, elementType);
				// An element that cannot be converted keeps its place: ["a",2] read as int[] gives
				// [0,2].
				if (converted == null && elementType.IsValueType)
					converted = Activator.CreateInstance(elementType);
				list.Add(converted);
			}
			if (!type.IsArray)
				return list;
			Array array = Array.CreateInstance(elementType, list.Count);
			list.CopyTo(array, 0);
			return array;
		}
		if (type == typeof(bool))
		{
			if (value is string)
			{
				string text = ((string)value).Trim().ToLowerInvariant();
				if (text == "true" || text == "1" || text == "yes") return true;
				// Empty text counts as false.
				if (text == "false" || text == "0" || text == "no" || text == "") return false;
				double number;
				// Numeric text counts by value: "2" is true, "0.0" is false.
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					return number != 0;
				return null;
			}
			if (value is IConvertible)
			{
				try { return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0; }
				catch (Exception) { return null; }
			}
			return null;
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			object source = value;
			if (value is string)
			{
				string text = ((string)value).Trim();
				long whole;
				double number;
				// Whole text is tried as long first so large integers keep every digit instead of
				// passing through double.
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
					source = whole;
				else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					source = number;
				else
					return null;
			}
			else if (value is bool)
			{
				source = (bool)value ? 1 : 0;
			}
			else if (!(value is IConvertible) || value is Enum)
			{
				return null;
			}
			try
			{
				// Whole types take a fractional number by truncation, as a cast would.
				if ((type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
				    && (source is double || source is float || source is decimal))
					source = Math.Truncate(Convert.ToDouble(source, CultureInfo.InvariantCulture));
				// Overflow throws, e.g. 3000000000 read as int, and ends as null, so Get answers
				// its default.
				return Convert.ChangeType(source, type, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				// Out of range for the type asked (e.g. a millisecond time read as int).
				return null;
			}
		}
		if (type.IsEnum)
		{
			try
			{
				if (value is string)
					return Enum.Parse(type, (string)value, true);
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			catch (Exception)
			{
				return null;
			}
		}
		return null;
	}
	#endregion

	#region Serializer
	/// <summary>
	/// Any value as JSON text: JSON, dictionaries (Hashtable included), lists and arrays, strings,
	/// numbers, bools and null; other objects as their quoted text.
	/// </summary>
	public static string SerializeAny(object value)
	{
		StringBuilder sb = new StringBuilder();
		Write(sb, value);
		return sb.ToString();
	}

	private static void Write(StringBuilder sb, object value)
	{
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string || value is char || value is Enum)
		{
			WriteString(sb, value.ToString());
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is float)
		{
			// "R" keeps enough digits for the value to read back the same.
			WriteNumber(sb, ((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			WriteNumber(sb, ((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is decimal || value is int || value is long || value is short || value is byte
		         || value is uint || value is ulong || value is ushort || value is sbyte)
		{
			// Invariant culture keeps '.' as the decimal separator whatever the machine's culture.
			sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}
		else if (value is DateTime)
		{
			// Written as round-trip text; parsing it back gives a string, not a DateTime.
			WriteString(sb, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
		}
		else if (value is JSON)
		{
			WriteObject(sb, ((JSON)value).m_fields);
		}
		else if (value is IDictionary)
		{
			WriteObject(sb, (IDictionary)value);
		}
		else if (value is IEnumerable)
		{
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first) sb.Append(',');
				first = false;
				Write(sb, item);
			}
			sb.Append(']');
		}
		else
		{
			WriteString(sb, value.ToString());
		}
	}

	private static void WriteNumber(StringBuilder sb, string number)
	{
		// JSON has no NaN or infinity.
		if (number == "NaN" || number.Contains("Infinity"))
			sb.Append("null");
		else
			sb.Append(number);
	}

	private static void WriteObject(StringBuilder sb, IDictionary dict)
	{
		sb.Append('{');
		bool first = true;
		foreach (DictionaryEntry entry in dict)
		{
			if (!first) sb.Append(',');
			first = false;
			// Keys are written as their text; two keys with the same text are both written.
			WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
			sb.Append(':');
			Write(sb, entry.Value);
		}
		sb.Append('}');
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
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < 0x20)
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
	#endregion

	#region Parser
	private class Parser
	{
		private readonly string m_text;
		private int m_pos;

		public Parser(string text)
		{
			m_text = text;
		}

		public object ParseRoot()
		{
			object value = ParseValue();
			SkipWhitespace();
			// Trailing text such as "{} x" is rejected rather than ignored.
			if (m_pos < m_text.Length)
				throw Error("unexpected text after the value");
			return value;
		}

		private Exception Error(string message)
		{
			return new FormatException(message + " at " + m_pos);
		}

		private void SkipWhitespace()
		{
			while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
				m_pos++;
		}

		private char Peek()
		{
			SkipWhitespace();
			if (m_pos >= m_text.Length)
				throw Error("unexpected end");
			return m_text[m_pos];
		}

		private void Expect(char c)
		{
			if (Peek() != c)
				throw Error("expected '" + c + "'");
			m_pos++;
		}

		private object ParseValue()
		{
			char c = Peek();
			switch (c)
			{
				case '{': return ParseObject();
				case '[': return ParseArray();
				case '"': return ParseString();
				case 't': return ParseWord("true", true);
				case 'f': return ParseWord("false", false);
				case 'n': return ParseWord("null", null);
				default:
					if (c == '-' || (c >= '0' && c <= '9'))
						return ParseNumber();
					throw Error("unexpected character '" + c + "'");
			}
		}

		private object ParseWord(string word, object value)
		{
			// Text cut short, e.g. "tru" at the end, compares unequal and is rejected.
			if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0)
				throw Error("unknown word");
			m_pos += word.Length;
			return value;
		}

		private JSON ParseObject()
		{
			JSON json = new JSON();
			Expect('{');
			if (Peek() == '}')
			{
				m_pos++;
				return json;
			}
			while (true)
			{
				// A trailing comma as in {"a":1,} fails here because a key must follow.
				if (Peek() != '"')
					throw Error("expected a key");
				string key = ParseString();
				Expect(':');
				// A duplicate key keeps the last value.
				json.m_fields[key] = ParseValue();
				char c = Peek();
				// The delimiter is consumed before it is checked; on a bad one the parse fails
				// anyway.
				m_pos++;
				if (c == '}')
					return json;
				if (c != ',')
					throw Error("expected ',' or '}'");
			}
		}

		private object[] ParseArray()
		{
			List<object> list = new List<object>();
			Expect('[');
			if (Peek() == ']')
			{
				m_pos++;
				return list.ToArray();
			}
			while (true)
			{
				list.Add(ParseValue());
				char c = Peek();
				m_pos++;
				if (c == ']')
					return list.ToArray();
				if (c != ',')
					throw Error("expected ',' or ']'");
			}
		}

		private string ParseString()
		{
			Expect('"');
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (m_pos >= m_text.Length)
					throw Error("unterminated string");
				char c = m_text[m_pos++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (m_pos >= m_text.Length)
					throw Error("unterminated string");
				char e = m_text[m_pos++];
				switch (e)
				{
					case '"': sb.Append('"'); break;
					case '\\': sb.Append('\\'); break;
					case '/': sb.Append('/'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						// Exactly four hex digits follow; non-hex digits make int.Parse throw,
						// which the serialized setter catches.
						if (m_pos + 4 > m_text.Length)
							throw Error("bad unicode escape");
						sb.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						m_pos += 4;
						break;
					default:
						throw Error("bad escape");
				}
			}
		}

		private object ParseNumber()
		{
			int start = m_pos;
			// The scan takes any run of digits, signs, dots and exponents; double.TryParse
			// decides, so "1-2" fails as a bad number.
			bool whole = true;
			if (m_text[m_pos] == '-')
				m_pos++;
			while (m_pos < m_text.Length)
			{
				char c = m_text[m_pos];
				if (c >= '0' && c <= '9')
					m_pos++;
				else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
				{
					whole = false;
					m_pos++;
				}
				else
					break;
			}
			string text = m_text.Substring(start, m_pos - start);
			if (whole)
			{
				int i;
				// Smallest fitting type wins: 5 gives int, 3000000000 gives long, and 1e2 gives
				// double 100.
				if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
					return i;
				long l;
				if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
					return l;
			}
			double d;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw Error("bad number");
			return d;
		}
	}
	#endregion
}
