/*
 * Converts between JSON text and trees of plain objects, both ways. Deserialize hands the text to
 * a private Parser, a recursive descent reader with a single cursor, index, that only moves
 * forward. ParseValue chooses a reader by the first character, and the object and array readers
 * call ParseValue again for each nested value. Every parse error throws FormatException, which
 * Deserialize turns into null, so a caller cannot tell malformed text from the literal null.
 * Serialize walks a value recursively into one StringBuilder and picks the JSON form by the
 * value's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Wellezo.Core.JsonUtil
{
    /// <summary>
    /// Reads JSON text into plain objects and writes such objects back as JSON text. Objects
    /// become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long, other numbers
    /// double, and true, false and null bool and null.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Returns null for null or malformed text, including text with anything but white space
        /// after the value.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            try
            {
                Parser parser = new Parser(json);
                object value = parser.ParseValue();
                parser.SkipWhiteSpace();
                // Trailing white space is allowed but nothing else is: "1 2" parses 1, skips the
                // space, finds the cursor on '2' rather than at the end, and returns null.
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes dictionaries (keys as strings) as objects, other enumerables as arrays, strings
        /// and chars as strings, bools, numbers in the invariant culture (NaN and infinities as
        /// null), and any other value as the string of its ToString.
        /// </summary>
        public static string Serialize(object value)
        {
            StringBuilder builder = new StringBuilder();
            SerializeValue(value, builder);
            return builder.ToString();
        }

        private static void SerializeValue(object value, StringBuilder builder)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string || value is char)
            {
                // Strings must be tested before the IEnumerable branch below, because string is
                // enumerable; otherwise "ab" would come out as the array ["a","b"]. A char is
                // written as a one-character string.
                SerializeString(value.ToString(), builder);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                // Dictionaries are tested before IEnumerable for the same reason: a
                // Dictionary<string, object> is also enumerable and would otherwise be written as
                // an array of its entries.
                builder.Append('{');
                // The first flag puts a comma between members but none before the first one.
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    // Keys of any type are written through ToString, so an int key 1 and a string
                    // key "1" both become "1", and the object then holds that name twice.
                    SerializeString(entry.Key.ToString(), builder);
                    builder.Append(':');
                    SerializeValue(entry.Value, builder);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    SerializeValue(item, builder);
                }
                builder.Append(']');
            }
            else if (value is float || value is double)
            {
                double number = Convert.ToDouble(value);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    builder.Append("null");
                }
                else
                {
                    builder.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
                }
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is decimal)
            {
                // A decimal keeps its scale, so 1.50m is written as 1.50, and Deserialize reads
                // that back as the double 1.5.
                builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                // Anything not matched above is written as a string, e.g. an enum value as its
                // name, since a boxed enum fails the int test.
                SerializeString(value.ToString(), builder);
            }
        }

        /// <summary>
        /// Escapes only the quote, the backslash and the control characters below U+0020, the
        /// minimum JSON requires; '/' and non-ASCII characters are written as they are.
        /// </summary>
        private static void SerializeString(string text, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in text)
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
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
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

        /// <summary>
        /// A recursive descent reader over the text; every error throws FormatException.
        /// </summary>
        private class Parser
        {
            private readonly string json;
            /// <summary>
            /// The one cursor shared by every reader; each reader leaves it just past the text it
            /// consumed.
            /// </summary>
            private int index;

            public Parser(string json)
            {
                this.json = json;
            }

            public bool AtEnd
            {
                get { return index >= json.Length; }
            }

            public void SkipWhiteSpace()
            {
                // Only the four JSON white-space characters are skipped; any other, such as a
                // non-breaking space, stops here and then fails in the caller.
                while (!AtEnd && (json[index] == ' ' || json[index] == '\t' || json[index] == '\n' || json[index] == '\r'))
                {
                    index++;
                }
            }

            public object ParseValue()
            {
                // ParseValue skips leading white space itself, so callers only need to skip what
                // follows a value.
                SkipWhiteSpace();
                if (AtEnd)
                {
                    throw new FormatException("Unexpected end of JSON.");
                }

                char c = json[index];
                switch (c)
                {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    case '"':
                        return ParseString();
                    case 't':
                        ParseWord("true");
                        return true;
                    case 'f':
                        ParseWord("false");
                        return false;
                    case 'n':
                        ParseWord("null");
                        return null;
                    default:
                        // A number must start with '-' or a digit, so "+1" and ".5" throw as
                        // unexpected characters.
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        throw new FormatException("Unexpected character '" + c + "' at " + index + ".");
                }
            }

            private Dictionary<string, object> ParseObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                // Callers arrive with the cursor on the opening brace, and this step consumes it.
                index++;
                SkipWhiteSpace();
                if (Peek() == '}')
                {
                    index++;
                    return result;
                }

                while (true)
                {
                    SkipWhiteSpace();
                    // After a comma a key must follow, so the trailing comma in {"a":1,} throws
                    // here.
                    if (Peek() != '"')
                    {
                        throw new FormatException("Object key expected at " + index + ".");
                    }
                    string key = ParseString();
                    SkipWhiteSpace();
                    Expect(':');
                    // A repeated key overwrites the earlier one: {"a":1,"a":2} gives a = 2.
                    result[key] = ParseValue();
                    SkipWhiteSpace();
                    if (Peek() == ',')
                    {
                        index++;
                        continue;
                    }
                    Expect('}');
                    return result;
                }
            }

            private List<object> ParseArray()
            {
                List<object> result = new List<object>();
                index++;
                SkipWhiteSpace();
                if (Peek() == ']')
                {
                    index++;
                    return result;
                }

                while (true)
                {
                    // A trailing comma as in [1,] makes ParseValue meet ']' and throw.
                    result.Add(ParseValue());
                    SkipWhiteSpace();
                    if (Peek() == ',')
                    {
                        index++;
                        continue;
                    }
                    Expect(']');
                    return result;
                }
            }

            private string ParseString()
            {
                StringBuilder builder = new StringBuilder();
                // Skips the opening quote; callers enter only when the cursor is on '"'.
                index++;
                while (true)
                {
                    if (AtEnd)
                    {
                        throw new FormatException("Unterminated string.");
                    }

                    char c = json[index++];
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    // Raw control characters, a newline among them, must be escaped inside JSON
                    // strings, so they throw.
                    if (c < ' ')
                    {
                        throw new FormatException("Control character in string at " + (index - 1) + ".");
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }

                    if (AtEnd)
                    {
                        throw new FormatException("Unterminated string.");
                    }
                    char escaped = json[index++];
                    switch (escaped)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            builder.Append(escaped);
                            break;
                        case 'b':
                            builder.Append('\b');
                            break;
                        case 'f':
                            builder.Append('\f');
                            break;
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 'r':
                            builder.Append('\r');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'u':
                            int code;
                            if (index + 4 > json.Length
                                || !int.TryParse(json.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                throw new FormatException("Bad \\u escape at " + index + ".");
                            }
                            builder.Append((char)code);
                            index += 4;
                            break;
                        default:
                            throw new FormatException("Bad escape \\" + escaped + " at " + index + ".");
                    }
                }
            }

            /// <summary>
            /// Scans the JSON number grammar before converting anything; e.g. "-12.5e3" takes the
            /// sign, the digits 12, the fraction and the exponent, leaves integral false, and
            /// returns the double 12500.
            /// </summary>
            private object ParseNumber()
            {
                int start = index;
                if (Peek() == '-')
                {
                    index++;
                }
                int digitsStart = index;
                SkipDigits();
                // Rejects a sign with no digits ("-") and leading zeros ("012", "-01"), while a
                // lone "0" passes because its digit run is one long.
                if (index == digitsStart || (json[digitsStart] == '0' && index - digitsStart > 1))
                {
                    throw new FormatException("Bad number at " + start + ".");
                }

                bool integral = true;
                if (Peek() == '.')
                {
                    integral = false;
                    index++;
                    RequireDigits(start);
                }
                if (Peek() == 'e' || Peek() == 'E')
                {
                    integral = false;
                    index++;
                    if (Peek() == '+' || Peek() == '-')
                    {
                        index++;
                    }
                    RequireDigits(start);
                }

                string text = json.Substring(start, index - start);
                long whole;
                // Integral text that fits comes back as a long, and "-0" as 0. Text too large,
                // such as 9223372036854775808, fails TryParse and falls through to double.Parse,
                // which gives about 9.22e18 and loses the exact digits.
                if (integral && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                {
                    return whole;
                }
                // The scan above has already checked the syntax, so the text here is always valid
                // under NumberStyles.Float.
                return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            private void SkipDigits()
            {
                while (!AtEnd && json[index] >= '0' && json[index] <= '9')
                {
                    index++;
                }
            }

            private void RequireDigits(int start)
            {
                int digitsStart = index;
                SkipDigits();
                if (index == digitsStart)
                {
                    throw new FormatException("Bad number at " + start + ".");
                }
            }

            private void ParseWord(string word)
            {
                // The whole word must match at the cursor, so "tru" at the end or "nul" fails;
                // trailing letters as in trueX pass here and are caught by the caller.
                if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
                {
                    throw new FormatException("Unexpected token at " + index + ".");
                }
                index += word.Length;
            }

            private char Peek()
            {
                // '\0' is returned at the end because no caller looks for it, so a check past the
                // end fails as a mismatch rather than indexing out of range, e.g. an unterminated
                // "{" throws at the key check.
                return AtEnd ? '\0' : json[index];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                {
                    throw new FormatException("'" + c + "' expected at " + index + ".");
                }
                index++;
            }
        }
    }
}
