/*
 * Collects JSON text in memory by forwarding every write and put call to a JsonWriter that writes
 * into a StringWriter. The StringWriter's buffered characters are the fragment's whole state:
 * WriteTo, ToString, equality and hashing all read that buffer. Write(JsonFragment) splices one
 * fragment's buffered text into another, so fragments can be built separately and then nested.
 */
using System;
using System.IO;
using System.Text;
using Wellezo.Core.JsonUtil;

namespace Wellezo.Core.JsonUtil
{
    /// <summary>
    /// A JSON object that contains a JSON fragment inside.
    /// </summary>
    public class JsonFragment : IEquatable<JsonFragment>, IJsonWriter
    {
        /// <summary>
        /// Its StringBuilder is read directly by other members and by other JsonFragment instances,
        /// so it must stay the only target of jsonWriter.
        /// </summary>
        private StringWriter stringWriter;
        private JsonWriter jsonWriter;

        public JsonFragment()
        {
            // Starts with room for 64 characters; the builder grows as more JSON is written.
            var builder = new StringBuilder(64);
            stringWriter = new StringWriter(builder);
            jsonWriter = new JsonWriter(stringWriter, false);
        }
            
        public JsonFragment(String json)
        {
            stringWriter = new StringWriter();
            jsonWriter = new JsonWriter(stringWriter, false);
            // The given text becomes the starting content through the writer's serialized-text
            // path, not as a quoted JSON string value.
            jsonWriter.WriteSerialized(json);
        }

        public void WriteNull()
        {
            jsonWriter.WriteNull();
        }

        public void Write(bool b)
        {
            jsonWriter.Write(b);
        }

        public void Write(int i)
        {
            jsonWriter.Write(i);
        }

        public void Write(long l)
        {
            jsonWriter.Write(l);
        }

        public void Write(float f)
        {
            jsonWriter.Write(f);
        }


        public void Write(double d)
        {
            jsonWriter.Write(d);
        }

        public void Write(String str)
        {
            jsonWriter.Write(str);
        }

        public void WriteSerialized(String str)
        {
            jsonWriter.WriteSerialized(str);
        }


        public void Write(JsonFragment json) 
        {
            // Reads the other fragment's builder directly and passes validate as false, so its
            // text is inserted as it stands without being parsed again.
            WriteSerialized(json.stringWriter.GetStringBuilder(), false);
        }

        public void ArrayBegin(Int32 length = 0)
        {
            jsonWriter.ArrayBegin(length);
        }

        public void ArrayEnd()
        {
            jsonWriter.ArrayEnd();
        }

        public void ObjectBegin(Int32 length = 0)
        {
            jsonWriter.ObjectBegin(length);
        }

        public void ObjectEnd()
        {
            jsonWriter.ObjectEnd();
        }

        public void ObjectKey(String str)
        {
            jsonWriter.ObjectKey(str);
        }

        public void WriteSerialized(StringBuilder sb, bool validate = true)
        {
            jsonWriter.WriteSerialized(sb, validate);
        }

        public void WriteTo(StringBuilder sb)
        {
            var builder = stringWriter.GetStringBuilder();

            // Appends one character at a time to the caller's builder and does not clear it, so
            // existing content in sb is kept in front.
            for (int i = 0; i < builder.Length; i++)
            {
                sb.Append(builder[i]);
            }
        }

        public void PutNull(String key)
        {
            jsonWriter.PutNull(key);
        }

        public void Put(String key, bool b)
        {
            jsonWriter.Put(key, b);
        }

        public void Put(String key, Int32 i)
        {
            jsonWriter.Put(key, i);
        }

        public void Put(String key, Int64 l)
        {
            jsonWriter.Put(key, l);
        }

        public void Put(String key, Single f)
        {
            jsonWriter.Put(key, f);
        }

        public void Put(String key, Double d)
        {
            jsonWriter.Put(key, d);
        }

        public void Put(String key, String str)
        {
            jsonWriter.Put(key, str);
        }

        public void PutSerialized(String key, String str)
        {
            // Unlike Put(key, JsonFragment), this goes straight to jsonWriter for both the key and
            // the raw text.
            jsonWriter.ObjectKey(key);
            jsonWriter.WriteSerialized(str);
        }

        public void Put(String key, JsonFragment json)
        {
            ObjectKey(key);
            Write(json);
        }

        public override bool Equals(object obj)
        {
            if (obj is JsonFragment)
            {
                var thisBuilder = stringWriter.GetStringBuilder();
                var thatBuilder = ((JsonFragment) obj).stringWriter.GetStringBuilder();

                // Comparing lengths first rejects fragments of different sizes without a scan; for
                // example "[1]" and "[10]" stop here at 3 against 4.
                if (thisBuilder.Length != thatBuilder.Length)
                {
                    return false;
                }

                for (int i = 0; i < thisBuilder.Length; i++)
                {
                    if (thisBuilder[i] != thatBuilder[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the full buffered text, so two fragments with the same characters get the
            // same hash, matching both Equals overloads; it builds a new string on each call.
            return stringWriter.ToString().GetHashCode();
        }

        public bool Equals(JsonFragment fragment)
        {
            // A null argument gives false; the object overload handles null through its type test.
            if (fragment == null)
            {
                return false;
            }

            var thisBuilder = stringWriter.GetStringBuilder();
            var thatBuilder = fragment.stringWriter.GetStringBuilder();

            if (thisBuilder.Length != thatBuilder.Length)
            {
                return false;
            }

            int length = thisBuilder.Length;

            for (int i = 0; i < length; i++)
            {
                if (thisBuilder[i] != thatBuilder[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return stringWriter.ToString();
        }
    }
}
