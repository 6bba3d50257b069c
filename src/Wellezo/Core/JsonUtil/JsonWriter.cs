/*
 * Streams JSON text to a TextWriter token by token, keeping just enough state to put commas, keys
 * and closing brackets in the right places. Each value write is bracketed by BeforeValue and
 * AfterValue. BeforeValue insists that a value inside an object follows a key and emits any
 * pending comma. AfterValue arms the comma for the next sibling and clears the key flag. The
 * groups stack records whether each open container is an array or an object; its depth sets
 * pretty-print indentation, and the End methods check it before closing. Pre-serialized fragments
 * pass through a character-level scanner that copies them while pushing and popping that same
 * stack.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace Wellezo.Core.JsonUtil
{
    public class JsonWriter : Wellezo.Core.JsonUtil.IJsonWriter
    {
        /// <summary>
        /// Kind of each open container; the one on top of groups decides whether BeforeValue
        /// demands a key before a value.
        /// </summary>
        private enum GroupType
        {
            Array,
            Object
        }

        /// <summary>
        /// True once a complete value or closed container has been written at the current level, so
        /// the next BeforeValue must emit a comma first; BeforeValue clears it, and it stays false
        /// after a key or an opening bracket.
        /// </summary>
        private bool comma;
        /// <summary>
        /// Set by ObjectKey and the WriteSerialized overloads so the next BeforeValue passes inside
        /// an object; cleared after each value and whenever a container opens.
        /// </summary>
        private bool objectKeyWritten;
        private readonly TextWriter mWriter;
        /// <summary>
        /// Open containers, innermost on top. Its Count is the indentation depth passed to
        /// EmitNewline, and ValidateAndWriteString pushes and pops it too, so brackets inside a
        /// serialized fragment nest against the writer's own.
        /// </summary>
        private readonly Stack<GroupType> groups = new Stack<GroupType>(10);

        /// <summary>
        /// The constructor overwrites this initializer, so a new writer pretty-prints only when
        /// prettyPrint is passed as true.
        /// </summary>
        public bool PrettyPrint = true;
        /// <summary>
        /// Written once per nesting level after each newline when PrettyPrint is on; an entry
        /// inside two open containers gets two copies.
        /// </summary>
        public string TabString = "\t";

        public JsonWriter(TextWriter writer, bool prettyPrint = false)
        {
            this.mWriter = writer;
            this.PrettyPrint = prettyPrint;
        }

        public void WriteNull()
        {
            BeforeValue();
            mWriter.Write("null");
            AfterValue();
        }

        public void Write(bool b)
        {
            BeforeValue();
            mWriter.Write(b ? "true" : "false");
            AfterValue();
        }

        public void Write(int i)
        {
            BeforeValue();
            mWriter.Write(i);
            AfterValue();
        }

        public void Write(long l)
        {
            BeforeValue();
            mWriter.Write(l);
            AfterValue();
        }

        public void Write(float f)
        {
            BeforeValue();
            // Formatted with the invariant culture, so the decimal separator is '.' whatever the
            // current thread's culture is.
            mWriter.Write(Convert.ToString(f, CultureInfo.InvariantCulture));
            AfterValue();
        }

        public void Write(double d)
        {
            BeforeValue();
            mWriter.Write(Convert.ToString(d, CultureInfo.InvariantCulture));
            AfterValue();
        }

        public void Write(string str)
        {
            // A null string becomes the JSON literal null rather than an empty quoted string;
            // WriteNull does its own BeforeValue and AfterValue.
            if (str != null)
            {
                BeforeValue();
                WriteStringEscaped(str, 0, str.Length);
                AfterValue();
            }
            else
            {
                WriteNull();
            }
        }

        public void WriteSerialized(string str)
        {
            // Setting the key flag first lets the fragment pass BeforeValue even inside an object
            // where no key was written, so a fragment can supply its own key and value pairs;
            // PutSerialized arrives here with its key already written.
            objectKeyWritten = true;
            BeforeValue();
            // The lambda lets one generic scanner index both a string and a StringBuilder, without
            // copying the builder into a string.
            ValidateAndWriteString(str, str.Length, (str2, i) => str2[i]);
            AfterValue();
        }
        
        public void WriteSerialized(StringBuilder sb, bool validate = true)
        {
            objectKeyWritten = true;
            BeforeValue();
            // With validate false, the builder is copied character by character with no checks, no
            // group tracking and no whitespace reformatting, so its nesting and layout reach the
            // output unchanged.
            if (validate)
            {
                ValidateAndWriteString(sb, sb.Length, (str, i) => str[i]);
            }
            else
            {
                for (int index = 0; index < sb.Length; ++index)
                {
                    mWriter.Write(sb[index]);
                }
            }
            AfterValue();
        }
        
        public void PutNull(string key)
        {
            // Each Put pairs ObjectKey with the matching Write: the key's BeforeValue emits any
            // comma, and the value is then allowed because objectKeyWritten is set.
            ObjectKey(key);
            WriteNull();
        }

        public void Put(string key, bool b)
        {
            ObjectKey(key);
            Write(b);
        }

        public void Put(string key, int i)
        {
            ObjectKey(key);
            Write(i);
        }

        public void Put(string key, long l)
        {
            ObjectKey(key);
            Write(l);
        }

        public void Put(string key, float f)
        {
            ObjectKey(key);
            Write(f);
        }

        public void Put(string key, double d)
        {
            ObjectKey(key);
            Write(d);
        }

        public void Put(string key, string str)
        {
            ObjectKey(key);
            Write(str);
        }

        public void PutSerialized(string key, string str)
        {
            ObjectKey(key);
            WriteSerialized(str);
        }

        public void ArrayBegin(int capacity = 0)
        {
            // BeginSequence runs before the push, so BeforeValue applies the parent container's
            // key rule and the bracket counts as a value of the parent.
            BeginSequence('[');
            groups.Push(GroupType.Array);
        }

        public void ArrayEnd()
        {
            // Closing with nothing open, or closing the wrong kind of container, throws. The Pop
            // comes before EndSequence, so the newline before ']' is indented to the parent's
            // depth.
            if (groups.Count == 0)
            {
                throw new InvalidOperationException("Attempted to end an array while not in an array.");
            }
            if(groups.Pop() != GroupType.Array)
            {
                throw new InvalidOperationException("Attempted to end an array while inside an object.");
            }
            EndSequence(']');
        }

        public void ObjectBegin(int capacity = 0)
        {
            BeginSequence('{');
            groups.Push(GroupType.Object);
        }

        public void ObjectEnd()
        {
            // Same checks as ArrayEnd with the kinds swapped; popping first makes EndSequence
            // indent '}' to the enclosing depth.
            if (groups.Count == 0)
            {
                throw new InvalidOperationException("Attempted to end an object while not in an object.");
            }
            if(groups.Pop() != GroupType.Object)
            {
                throw new InvalidOperationException("Attempted to end an object while inside an array.");
            }
            EndSequence('}');
        }

        /// <summary>
        /// The key goes through BeforeValue for its comma but not AfterValue, so comma stays false
        /// and the value that follows is written right after the colon. The flag is cleared by that
        /// value's AfterValue, or when the value opens an array or object, whose own entries need
        /// their own keys.
        /// </summary>
        public void ObjectKey(string str)
        {
            objectKeyWritten = true;
            BeforeValue();
            // Keys use the same escaping as string values; a null key throws at str.Length after
            // BeforeValue has already written any pending comma.
            WriteStringEscaped(str, 0, str.Length);
            mWriter.Write(':');
        }

        private void EmitNewline(int indent)
        {
            // With PrettyPrint off nothing is written here, so compact output has no whitespace
            // between tokens; ':' never gets a following space in either mode.
            if (this.PrettyPrint)
            {
                // WriteLine uses the TextWriter's own NewLine sequence, and indent copies of
                // TabString follow it.
                mWriter.WriteLine();
                for (int index = 0; index < indent; ++index)
                {
                    this.mWriter.Write(this.TabString);
                }
            }
        }

        private void BeforeValue()
        {
            // Inside an object a value is accepted only after a key; at top level or inside an
            // array no key is needed.
            if (groups.Count > 0 && groups.Peek() == GroupType.Object && !objectKeyWritten)
            {
                throw new InvalidOperationException("Attempted to write a value when an object key was expected.");
            }

            // The separator's newline is indented to groups.Count, the depth of the entries it
            // separates. In a pretty-print trace, ObjectBegin, Put("a",1), Put("b",2), ObjectEnd
            // writes '{', a newline and one tab, "a":1, then ',' with a newline and one tab,
            // "b":2, then a newline with no tab and '}'.
            if(comma)
            {
                mWriter.Write(',');
                EmitNewline(groups.Count);
            }
            // Cleared here so that a key, which skips AfterValue, leaves no comma between itself
            // and its value.
            comma = false;
        }

        private void AfterValue()
        {
            // Arms the comma for the next sibling and consumes the key, so a second value in the
            // same object needs a new key.
            comma = true;
            objectKeyWritten = false;
        }

        private void BeginSequence(char c)
        {
            BeforeValue();
            // Cleared after BeforeValue has used it, so the key that led to this container is
            // consumed and the first entry inside a new object needs its own key.
            objectKeyWritten = false;
            mWriter.Write(c);
            // Indented to Count + 1 because the caller pushes the new group only after this
            // returns. comma stays false from BeforeValue, so the first entry gets no leading
            // comma. An empty top-level array in pretty mode writes '[', a newline and one tab,
            // then a newline and ']'.
            EmitNewline(groups.Count + 1);
        }

        private void EndSequence(char c)
        {
            // Called after the pop, so Count is the parent's depth and the closing bracket lines
            // up with its opening line; AfterValue then makes the whole container count as one
            // finished value of its parent.
            EmitNewline(groups.Count);
            mWriter.Write(c);
            AfterValue();
        }

        private void WriteStringEscaped(string str, int offset, int length)
        {
            mWriter.Write('\"');
            for(int i = 0; i < length; ++i)
            {
                char c = str[offset++];
                switch(c)
                {
                    case '\"':
                        mWriter.Write("\\\"");
                        break;
                    case '\\':
                        mWriter.Write("\\\\");
                        break;
                    case '\b':
                        mWriter.Write("\\b");
                        break;
                    case '\f':
                        mWriter.Write("\\f");
                        break;
                    case '\n':
                        mWriter.Write("\\n");
                        break;
                    case '\r':
                        mWriter.Write("\\r");
                        break;
                    case '\t':
                        mWriter.Write("\\t");
                        break;
                    default:
                        if (Char.IsControl(c))
                        {
                            mWriter.Write("\\u{0:X4}", (int)c);
                        }
                        else
                        {
                            mWriter.Write(c);
                        }
                        break;
                }
            }
            mWriter.Write('\"');
        }

        /// <summary>
        /// Copies a pre-serialized JSON fragment while checking it with a small state machine.
        /// inString and inNumber mark the token being read, and foundDecimal and foundExponent
        /// police the current number. lastNonSpaceChar holds the last significant character, which
        /// decides what may come next. Checks run as characters are copied, so when one throws,
        /// everything before the bad character has already been written. Whitespace outside strings
        /// is dropped; EmitNewline after brackets and commas supplies the layout instead.
        /// </summary>
        private void ValidateAndWriteString<T>(T str, int length, Func<T, int, char> indexer)
        {
            bool inString = false;
            bool inNumber = false;
            bool foundExponent = false;
            bool foundDecimal = false;
            // Starts as a space so the fragment may open with any value, while a leading comma or
            // colon fails its check.
            char lastNonSpaceChar = ' ';
            for(int i = 0; i < length; ++i)
            {
                char c = indexer(str, i);
                // Number characters are written by the shared write at the bottom of the loop. A
                // comma, closing bracket or whitespace ends the number, and the same character
                // then falls through to the structural switch. Tracing 1.5e-3, '.' sets
                // foundDecimal, 'e' sets foundExponent, and '-' passes because the previous
                // character is 'e'. 1e5.0 fails at '.' because an exponent was already found.
                if(inNumber)
                {
                    switch(c)
                    {
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                        case '-':
                        case '+':
                        case '.':
                        case 'E':
                        case 'e':
                            if(c == '-' || c == '+')
                            {
                                // Only valid immediately following an exponent
                                if(lastNonSpaceChar != 'e' && lastNonSpaceChar != 'E')
                                {
                                    throw new ArgumentException(string.Format("Serialized json string has {0} not at beginning or immediately after exponent at index {1}.  String: {2}", c, i, str.ToString()));
                                }
                            }
                            else if(c == '.')
                            {
                                // Only valid prior to the exponent and only one can be active in the numnber
                                if(foundDecimal || foundExponent)
                                {
                                    throw new ArgumentException(string.Format("Serialized json string has an unexpected decimal at index {0}.  String: {1}", i, str.ToString()));
                                }
                                foundDecimal = true;
                            }
                            else if(c == 'e' || c == 'E')
                            {
                                if(foundExponent)
                                {
                                    throw new ArgumentException(string.Format("Serialized JSON string has a number with multiple exponents at index {0}.  String: {1}", i, str.ToString()));
                                }
                                foundExponent = true;
                            }
                            break;
                        case ',':
                        case ']':
                        case '}':
                            inNumber = false;
                            break;
                        case ' ':
                        case '\n':
                        case '\r':
                        case '\t':
                            inNumber = false;
                            break;
                        default:
                            throw new ArgumentException(string.Format("Unexpected character {0} in serialized JSON string at index {1}.  String: {2}", c, i, str.ToString()));
                    }
                }
                else if(inString)
                {
                    // The previous string character was a backslash, so c is the escape letter.
                    // After it is written, lastNonSpaceChar resets to a space, so after an escaped
                    // backslash the next quote closes the string instead of being read as escaped.
                    if(lastNonSpaceChar == '\\')
                    {
                        switch(c)
                        {
                            case '\"':
                            case '/':
                            case '\\':
                            case 'b':
                            case 'f':
                            case 'n':
                            case 'r':
                            case 't':
                                // Escaped characters allowed.
                                break;
                            case 'u':
                                // Only the 'u' is written here; the four hex digits are checked
                                // ahead and then copied as ordinary string characters on the next
                                // iterations. The bound also requires one character after them:
                                // for a quote, backslash, u, four digits and a quote, length 8
                                // with the u at index 2 gives 8 <= 7, which passes.
                                if(length <= i + 5)
                                {
                                    throw new ArgumentException(string.Format("Unexpected end of string where hex digit is expected in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                                }
                                for(int j = i + 1; j < i + 5; ++j)
                                {
                                    char x = indexer(str, j);
                                    if(!IsHexDigit(x))
                                    {
                                        throw new ArgumentException(string.Format("Unexpected character {0} where hex digit expected in serialized JSON string at index {1}.  String: {2}", x, j, str.ToString()));
                                    }
                                }
                                break;
                            default:
                                throw new ArgumentException(string.Format("Unexpected escape sequence \\{0} in JSON string at index {1}.  String: {2}", c, i - 1, str.ToString()));
                        }
                        mWriter.Write(c);
                        lastNonSpaceChar = ' ';
                        continue;
                    }
                    else
                    {
                        // Outside an escape, a quote closes the string and becomes the last
                        // significant character, which is what lets a colon or comma follow it;
                        // any other character below a space must have been escaped.
                        if (c == '\"')
                        {
                            inString = false;
                            mWriter.Write('\"');
                            lastNonSpaceChar = '\"';
                            continue;
                        }
                        else if (c < ' ')
                        {
                            throw new ArgumentException(string.Format("Unescaped control character {0} found in JSON string at index {1}.  String: {2}", (int)c, i, str.ToString()));
                        }
                    }
                }
                // Only structural characters and the first character of a value reach this switch.
                // Ordinary string characters skip it and fall to the write below, which records
                // them too, so a backslash arms the escape branch for the next iteration.
                if(!inNumber && !inString)
                {
                    switch(c)
                    {
                        case ' ':
                        case '\n':
                        case '\r':
                        case '\t':
                            // Space characters are ignored.
                           continue;
                        case '{':
                        {
                            // A value may not directly follow a finished value. The characters
                            // tested are those a complete value ends with: a closing quote, ']' or
                            // '}', the 'e' of true or false, the 'l' of null, or a digit. The same
                            // test guards '[', strings and numbers below.
                            if(lastNonSpaceChar == '\"' || lastNonSpaceChar == ']' || lastNonSpaceChar == '}' || lastNonSpaceChar == 'e' || lastNonSpaceChar == 'l' || char.IsDigit(lastNonSpaceChar))
                            {
                                throw new ArgumentException(string.Format("Unexpected object start in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            mWriter.Write('{');
                            lastNonSpaceChar = '{';
                            // The push comes before EmitNewline, so the first entry is indented
                            // one level deeper than the bracket.
                            groups.Push(GroupType.Object);
                            EmitNewline(groups.Count);
                        }
                        continue;
                        case '[':
                        {
                            if(lastNonSpaceChar == '\"' || lastNonSpaceChar == ']' || lastNonSpaceChar == '}' || lastNonSpaceChar == 'e' || lastNonSpaceChar == 'l' || char.IsDigit(lastNonSpaceChar))
                            {
                                throw new ArgumentException(string.Format("Unexpected array start in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            mWriter.Write('[');
                            lastNonSpaceChar = '[';
                            groups.Push(GroupType.Array);
                            EmitNewline(groups.Count);
                        }
                        continue;
                        case '}':
                            // Pops before writing, so EmitNewline indents the closing bracket to
                            // the enclosing depth. A close right after ':' or ',' is rejected
                            // because a value is missing. The bracket itself is written by the
                            // shared write below and becomes the last significant character.
                            if(groups.Count == 0 || groups.Pop() != GroupType.Object || lastNonSpaceChar == ':' || lastNonSpaceChar == ',')
                            {
                                throw new ArgumentException(string.Format("Serialized JSON string will unexpectedly terminate an object at index {0}.  String: {1}", i, str.ToString()));
                            }
                            EmitNewline(groups.Count);
                            break;
                        case ']':
                            if(groups.Count == 0 || groups.Pop() != GroupType.Array || lastNonSpaceChar == ':' || lastNonSpaceChar == ',')
                            {
                                throw new ArgumentException(string.Format("Serialized JSON string will unexpectedly terminate an array at index {0}.  String: {1}", i, str.ToString()));
                            }
                            EmitNewline(groups.Count);
                            break;
                        case ',':
                            // A comma is accepted only right after a finished value, tested with
                            // the same set of ending characters. It is written here with its
                            // newline, and any whitespace that followed it in the fragment is not.
                            if(lastNonSpaceChar != '\"' && lastNonSpaceChar != '}' && lastNonSpaceChar != ']' && lastNonSpaceChar != 'e' && lastNonSpaceChar != 'l' && !char.IsDigit(lastNonSpaceChar))
                            {
                                throw new ArgumentException(string.Format("Unexpected comma in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            mWriter.Write(',');
                            EmitNewline(groups.Count);
                            lastNonSpaceChar = ',';
                            continue;
                        case ':':
                            // A colon must follow a closing quote and, when a container is open,
                            // the innermost one must be an object; with nothing open it is
                            // accepted.
                            if(lastNonSpaceChar != '\"' || (groups.Count != 0 && groups.Peek() != GroupType.Object))
                            {
                                throw new ArgumentException(string.Format("Unexpected colon not after a string terminator for an object key at index {0}.  String: {1}", i, str.ToString()));
                            }
                            break;
                        case '\"':
                            if(lastNonSpaceChar == '\"' || lastNonSpaceChar == ']' || lastNonSpaceChar == '}' || lastNonSpaceChar == 'e' || lastNonSpaceChar == 'l' || char.IsDigit(lastNonSpaceChar))
                            {
                                throw new ArgumentException(string.Format("Unexpected string start in serialized json string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            // The opening quote is written below and stored as the last
                            // significant character, which lets an empty string close on the very
                            // next quote.
                            inString = true;
                            break;
                        case '-':
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            if(lastNonSpaceChar == '\"' || lastNonSpaceChar == ']' || lastNonSpaceChar == '}' || lastNonSpaceChar == 'e' || lastNonSpaceChar == 'l' || char.IsDigit(lastNonSpaceChar))
                            {
                                throw new ArgumentException(string.Format("Unexpected number start {0} in serialized json string at index {1}.  String: {2}", c, i, str.ToString()));
                            }
                            // Both number flags reset here so each number is checked on its own;
                            // outside an exponent, a leading '-' is the only sign accepted.
                            inNumber = true;
                            foundDecimal = false;
                            foundExponent = false;
                            break;
                        case 'n':
                            // Literals are checked whole. The bound length > i + 3 keeps i + 3 in
                            // range. All but the last letter is written here, and i skips past
                            // them. c is set to the last letter so the shared write below emits it
                            // and records 'l' as the value's ending character. The 'f' and 't'
                            // cases do the same with 'e'.
                            if(length > i + 3 && indexer(str, i + 1) == 'u' && indexer(str, i + 2) == 'l' && indexer(str, i + 3) == 'l')
                            {
                                mWriter.Write("nul");
                                i += 3;
                                c = 'l';
                            }
                            else
                            {
                                throw new ArgumentException(string.Format("Unexpected token in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            break;
                        case 'f':
                            if(length > i + 4 && indexer(str, i + 1) == 'a' && indexer(str, i + 2) == 'l' && indexer(str, i + 3) == 's' && indexer(str, i + 4) == 'e')
                            {
                                mWriter.Write("fals");
                                i += 4;
                                c = 'e';
                            }
                            else
                            {
                                throw new ArgumentException(string.Format("Unexpected token in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            break;
                        case 't':
                            if(length > i + 3 && indexer(str, i + 1) == 'r' && indexer(str, i + 2) == 'u' && indexer(str, i + 3) == 'e')
                            {
                                mWriter.Write("tru");
                                i += 3;
                                c = 'e';
                            }
                            else
                            {
                                throw new ArgumentException(string.Format("Unexpected token in serialized JSON string at index {0}.  String: {1}", i, str.ToString()));
                            }
                            break;
                        default:
                            throw new ArgumentException(string.Format("Unexpected character '{0}' in serialized JSON string at index {1}.  String: {2}", c, i, str.ToString()));
                    }
                }
                // Single write point for string content, number characters, the last letter of
                // literals, and the structural characters that break rather than continue.
                mWriter.Write(c);
                lastNonSpaceChar = c;
            }
            // After the last character, an open string or a trailing comma is rejected. A bracket
            // left open is not an error here; it stays on the groups stack, where a later ArrayEnd
            // or ObjectEnd can close it.
            if(inString)
            {
                throw new ArgumentException(string.Format("String unterminated in serialized JSON string.  String: {0}", str.ToString()));
            }
            if(lastNonSpaceChar == ',')
            {
                throw new ArgumentException(string.Format("Ending comma in serialized JSON string.  String: {0}", str.ToString()));
            }
        }

        /// <summary>
        /// ASCII hex digits in either case, used for the four digits after a backslash-u escape.
        /// </summary>
        private static bool IsHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
        }
    }
}
