/*
 * Decode hands the text to a Parser, whose single cursor moves forward through mutually recursive
 * TryParse methods. Any of them returns false at the first malformed token, and Decode then gives
 * null. Encode walks the object graph through WriteValue, which picks WriteObject, WriteArray or
 * WriteString by runtime type. All of them append to one StringBuilder, and NewLine adds the line
 * breaks and one tab per nesting level when pretty printing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

// JSON text to and from plain objects: an object decodes to a Hashtable, an array to an ArrayList,
// a string to a string, true/false to bool, null to null, and a number to a double or, with
// eDecodeAsInt, to an int (a long when it does not fit; a double when it has a fraction or an
// exponent). Text that is not valid JSON decodes to null.
public static class ZMiniJSON
{
	public enum EJSONNumberDecoding
	{
		eDecodeAsDouble,
		eDecodeAsInt
	}

	/// <summary>
	/// Null or empty text returns null without building a Parser.
	/// </summary>
	public static object Decode(string sJson, EJSONNumberDecoding eNumbers)
	{
		if (string.IsNullOrEmpty(sJson))
		{
			return null;
		}
		Parser parser = new Parser(sJson, eNumbers);
		object result;
		if (!parser.TryParseValue(out result))
		{
			return null;
		}
		parser.SkipWhite();
		// Only whitespace may follow the value. For example, "[1] x" parses the array, but the
		// cursor stops on 'x', so the result is null.
		return parser.AtEnd ? result : null;
	}

	public static string Encode(object obj)
	{
		return Encode(obj, false);
	}

	public static string Encode(object obj, bool bPrettyPrint)
	{
		StringBuilder sb = new StringBuilder();
		WriteValue(sb, obj, bPrettyPrint, 0);
		return sb.ToString();
	}

	//------------------------------------------------------------------------------
	private class Parser
	{
		private readonly string m_sText;
		private readonly EJSONNumberDecoding m_eNumbers;
		/// <summary>
		/// Index of the next unread character, shared by every parse method. Each method starts on
		/// its opening character and leaves the cursor just past what it consumed, so they must be
		/// called in text order.
		/// </summary>
		private int m_nPos;

		public Parser(string sText, EJSONNumberDecoding eNumbers)
		{
			m_sText = sText;
			m_eNumbers = eNumbers;
		}

		public bool AtEnd
		{
			get { return m_nPos >= m_sText.Length; }
		}

		public void SkipWhite()
		{
			while (m_nPos < m_sText.Length && char.IsWhiteSpace(m_sText[m_nPos]))
			{
				m_nPos++;
			}
		}

		/// <summary>
		/// The first non-white character picks the parser. TryWord checks only a prefix, so in
		/// "trueX" it accepts "true" and leaves 'X' for the caller's separator or end check to
		/// reject.
		/// </summary>
		public bool TryParseValue(out object value)
		{
			value = null;
			SkipWhite();
			if (AtEnd)
			{
				return false;
			}
			char c = m_sText[m_nPos];
			switch (c)
			{
			case '{':
				return TryParseObject(out value);
			case '[':
				return TryParseArray(out value);
			case '"':
				string s;
				bool bOk = TryParseString(out s);
				value = s;
				return bOk;
			case 't':
				value = true;
				return TryWord("true");
			case 'f':
				value = false;
				return TryWord("false");
			case 'n':
				value = null;
				return TryWord("null");
			default:
				if (c == '-' || char.IsDigit(c))
				{
					return TryParseNumber(out value);
				}
				return false;
			}
		}

		private bool TryWord(string sWord)
		{
			// Compares at most sWord.Length characters from the cursor. Near the end of the text,
			// a shorter remainder such as "tr" differs from "true" and fails.
			if (string.CompareOrdinal(m_sText, m_nPos, sWord, 0, sWord.Length) != 0)
			{
				return false;
			}
			m_nPos += sWord.Length;
			return true;
		}

		/// <summary>
		/// Entered with the cursor on '{'. Keys must be quoted strings, so a trailing comma as in
		/// {"a":1,} fails when the loop finds '}' instead of '"'.
		/// </summary>
		private bool TryParseObject(out object value)
		{
			Hashtable table = new Hashtable();
			value = table;
			m_nPos++;
			SkipWhite();
			if (!AtEnd && m_sText[m_nPos] == '}')
			{
				m_nPos++;
				return true;
			}
			while (true)
			{
				SkipWhite();
				if (AtEnd || m_sText[m_nPos] != '"')
				{
					return false;
				}
				string sKey;
				if (!TryParseString(out sKey))
				{
					return false;
				}
				SkipWhite();
				if (AtEnd || m_sText[m_nPos] != ':')
				{
					return false;
				}
				m_nPos++;
				object item;
				if (!TryParseValue(out item))
				{
					return false;
				}
				// A repeated key keeps the last value.
				table[sKey] = item;
				SkipWhite();
				if (AtEnd)
				{
					return false;
				}
				// Reads and consumes the separator, so the next loop pass starts after the comma.
				char c = m_sText[m_nPos++];
				if (c == '}')
				{
					return true;
				}
				if (c != ',')
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Entered with the cursor on '['. A trailing comma as in [1,] fails because TryParseValue
		/// finds ']', which cannot start a value.
		/// </summary>
		private bool TryParseArray(out object value)
		{
			ArrayList list = new ArrayList();
			value = list;
			m_nPos++;
			SkipWhite();
			if (!AtEnd && m_sText[m_nPos] == ']')
			{
				m_nPos++;
				return true;
			}
			while (true)
			{
				object item;
				if (!TryParseValue(out item))
				{
					return false;
				}
				list.Add(item);
				SkipWhite();
				if (AtEnd)
				{
					return false;
				}
				char c = m_sText[m_nPos++];
				if (c == ']')
				{
					return true;
				}
				if (c != ',')
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Entered with the cursor on the opening quote, and returns true with the cursor just past
		/// the closing quote. Text that ends first, even right after a backslash, fails.
		/// </summary>
		private bool TryParseString(out string value)
		{
			value = null;
			StringBuilder sb = new StringBuilder();
			m_nPos++;
			while (m_nPos < m_sText.Length)
			{
				char c = m_sText[m_nPos++];
				if (c == '"')
				{
					value = sb.ToString();
					return true;
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (AtEnd)
				{
					return false;
				}
				c = m_sText[m_nPos++];
				switch (c)
				{
				case '"':
				case '\\':
				case '/':
					sb.Append(c);
					break;
				case 'b':
					sb.Append('\b');
					break;
				case 'f':
					sb.Append('\f');
					break;
				case 'n':
					sb.Append('\n');
					break;
				case 'r':
					sb.Append('\r');
					break;
				case 't':
					sb.Append('\t');
					break;
				case 'u':
					int nCode;
					if (m_nPos + 4 > m_sText.Length || !int.TryParse(m_sText.Substring(m_nPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out nCode))
					{
						return false;
					}
					sb.Append((char)nCode);
					m_nPos += 4;
					break;
				default:
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans a run of digits, signs, '.', 'e' and 'E' without checking their order, and leaves
		/// validation to TryParse: "1-2" is scanned whole and then rejected. Any '.', 'e' or 'E'
		/// clears bWhole.
		/// </summary>
		private bool TryParseNumber(out object value)
		{
			value = null;
			int nStart = m_nPos;
			bool bWhole = true;
			while (m_nPos < m_sText.Length)
			{
				char c = m_sText[m_nPos];
				if (char.IsDigit(c) || c == '-' || c == '+')
				{
					m_nPos++;
				}
				else if (c == '.' || c == 'e' || c == 'E')
				{
					bWhole = false;
					m_nPos++;
				}
				else
				{
					break;
				}
			}
			string sNumber = m_sText.Substring(nStart, m_nPos - nStart);
			// With eDecodeAsInt, "5" gives int 5 and "3000000000" gives a long. "1e3" skips this
			// block and gives double 1000. A whole number beyond long range falls through to
			// double.
			if (m_eNumbers == EJSONNumberDecoding.eDecodeAsInt && bWhole)
			{
				int nValue;
				if (int.TryParse(sNumber, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out nValue))
				{
					value = nValue;
					return true;
				}
				long lValue;
				if (long.TryParse(sNumber, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lValue))
				{
					value = lValue;
					return true;
				}
			}
			double dValue;
			if (!double.TryParse(sNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
			{
				return false;
			}
			value = dValue;
			return true;
		}
	}

	//------------------------------------------------------------------------------
	private static void WriteValue(StringBuilder sb, object value, bool bPretty, int nIndent)
	{
		// Checks run in order: string comes before IEnumerable and IDictionary before IEnumerable,
		// since strings and dictionaries are enumerable too and would otherwise be written as
		// arrays.
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string || value is char)
		{
			WriteString(sb, value.ToString());
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is float)
		{
			// The "R" round-trip format writes text that parses back to the same value, such as
			// 0.1 as "0.1".
			sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is Enum)
		{
			// An enum is written as its numeric value, not its name.
			sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
		}
		else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is decimal)
		{
			sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		else if (value is IDictionary)
		{
			WriteObject(sb, (IDictionary)value, bPretty, nIndent);
		}
		else if (value is IEnumerable)
		{
			WriteArray(sb, (IEnumerable)value, bPretty, nIndent);
		}
		else
		{
			// Any other object is written as its ToString text in quotes.
			WriteString(sb, value.ToString());
		}
	}

	/// <summary>
	/// Keys are turned into text with the invariant culture, so an int key 5 becomes "5". Entries
	/// follow the dictionary's own enumeration order.
	/// </summary>
	private static void WriteObject(StringBuilder sb, IDictionary dict, bool bPretty, int nIndent)
	{
		sb.Append('{');
		bool bFirst = true;
		foreach (DictionaryEntry entry in dict)
		{
			if (!bFirst)
			{
				sb.Append(',');
			}
			bFirst = false;
			NewLine(sb, bPretty, nIndent + 1);
			WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
			sb.Append(bPretty ? ": " : ":");
			WriteValue(sb, entry.Value, bPretty, nIndent + 1);
		}
		// An empty object stays "{}". Otherwise, in pretty mode, the closing brace goes on its own
		// line at the parent's indent: {"a":1} at indent 0 becomes {, then a line with a tab and
		// "a": 1, then }.
		if (!bFirst)
		{
			NewLine(sb, bPretty, nIndent);
		}
		sb.Append('}');
	}

	private static void WriteArray(StringBuilder sb, IEnumerable list, bool bPretty, int nIndent)
	{
		sb.Append('[');
		bool bFirst = true;
		foreach (object item in list)
		{
			if (!bFirst)
			{
				sb.Append(',');
			}
			bFirst = false;
			NewLine(sb, bPretty, nIndent + 1);
			WriteValue(sb, item, bPretty, nIndent + 1);
		}
		if (!bFirst)
		{
			NewLine(sb, bPretty, nIndent);
		}
		sb.Append(']');
	}

	/// <summary>
	/// Does nothing in compact mode, so compact output has no whitespace at all.
	/// </summary>
	private static void NewLine(StringBuilder sb, bool bPretty, int nIndent)
	{
		if (bPretty)
		{
			sb.Append('\n');
			sb.Append('\t', nIndent);
		}
	}

	private static void WriteString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
			case '"':
				sb.Append("\\\"");
				break;
			case '\\':
				sb.Append("\\\\");
				break;
			case '\b':
				sb.Append("\\b");
				break;
			case '\f':
				sb.Append("\\f");
				break;
			case '\n':
				sb.Append("\\n");
				break;
			case '\r':
				sb.Append("\\r");
				break;
			case '\t':
				sb.Append("\\t");
				break;
			default:
				if (c < ' ')
				{
					sb.Append("\\u");
					sb.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
				else
				{
					sb.Append(c);
				}
				break;
			}
		}
		sb.Append('"');
	}
}
