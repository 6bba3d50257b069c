namespace Wellezo.Core.JsonUtil
{
    using System.Text;

    /// <summary>
    /// Presents an interface for writing serialized JSON data.
    /// </summary>
    public interface IJsonWriter
    {
        /// <summary>
        /// Writes the unnamed literal JSON value "null".
        /// </summary>
        void WriteNull();

        /// <summary>
        /// Writes the unnamned literal JSON value "true" or "false".
        /// </summary>
        /// <param name="b">The value to be written.</param>
        void Write(bool b);

        /// <summary>
        /// Writes an unnamed literal JSON integer value.
        /// </summary>
        /// <param name="i">The value to be written.</param>
        void Write(int i);

        /// <summary>
        /// Writes an unnamed literal JSON long value.
        /// </summary>
        /// <param name="l">The value to be written.</param>
        void Write(long l);

        /// <summary>
        /// Fake supports floats by converting to longs.
        /// </summary>
        /// <param name="f">The floating point value to be represented. Will be stored as a long.</param>
        void Write(float f);

        /// <summary>
        /// Fake supports doubles by converting to longs.
        /// </summary>
        /// <param name="d">The double value to be written. Will be stored as a long.</param>
        void Write(double d);

        /// <summary>
        /// Writes an unnamed JSON string value.
        /// </summary>
        /// <param name="str">The value to be written.</param>
        void Write(string str);

        /// <summary>
        /// Writes a pre-serialized value into the data stream.
        /// Will not be re-parsed or validated.
        /// Use with caution.
        /// </summary>
        /// <param name="str">The serialized string to be written verbatim.</param>
        void WriteSerialized(string str);

        /// <summary>
        /// Writes a pre-serialized value into the data stream.
        /// Will optionally validate that it is valid JSON.
        /// Use with caution.
        /// </summary>
        /// <param name="sb">The StringBuilder to be written verbatim.</param>
        /// <param name="validate">
        /// True to test whether the source is valid JSON.
        /// False to skip testing and simply copy the data to the output.
        /// </param>
        void WriteSerialized(StringBuilder sb, bool validate = true);

        /// <summary>
        /// Writes a named literal JSON token with the value "null".
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        void PutNull(string key);

        /// <summary>
        /// Writes a named literal JSON token with the value "true" or "false".
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="b">The boolean value to be written.</param>
        void Put(string key, bool b);

        /// <summary>
        /// Writes a named literal JSON integer token.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="i">The literal integer value to be written.</param>
        void Put(string key, int i);

        /// <summary>
        /// Writes a named literal JSON long token.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="l">The litteral long value to be written.</param>
        void Put(string key, long l);

        /// <summary>
        /// Writes a named JSON literal float value.
        /// Swallows the damn floats and stores them as a long because JSON prefers doubles.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="f">The literal float value to be written.</param>
        void Put(string key, float f);

        /// <summary>
        /// Writes a named JSON literal double token.
        /// This is stored as a long.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="d">The literal double value to be written.</param>
        void Put(string key, double d);

        /// <summary>
        /// Writes a named string JSON token.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="str">The string value to be written.</param>
        void Put(string key, string str);

        /// <summary>
        /// Writes a pre-serialized, named value into the data stream.
        /// Will not be re-parsed or validated.
        /// Use with caution.
        /// </summary>
        /// <param name="key">The name of the JSON key associated with the JSON value.</param>
        /// <param name="str">The serialized value to be written.</param>
        /// <remarks>Warning: you're going to crash if you create a malformed value.</remarks>
        void PutSerialized(string key, string str);

        /// <summary>
        /// Writes an ARRAY BEGIN JSON literal token. "["
        /// </summary>
        /// <param name="length">Hint as to how many entries will fit into this array before closing.</param>
        void ArrayBegin(int length = 0);

        /// <summary>
        /// Writes an ARRAY END JSON literal token. "]"
        /// </summary>
        void ArrayEnd();

        /// <summary>
        /// Writes an OBJECT BEGIN JSON literal token. "{".
        /// </summary>
        /// <param name="length">Hint as to how many entries will fit into this object before closing.</param>
        void ObjectBegin(int length = 0);

        /// <summary>
        /// Writes an OBJECT END JSON literal token. "}".
        /// </summary>
        void ObjectEnd();

        /// <summary>
        /// Writes a QUOTED string literal JSON token. "\"string\"" Used for OBJECT keys and such.
        /// </summary>
        /// <param name="str">The string that will be written along with it's quotes.</param>
        void ObjectKey(string str);
    }
}
