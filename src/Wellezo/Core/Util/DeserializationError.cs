namespace Wellezo.Core.Util
{
    /// <summary>
    /// Provides reasons for deserialization failure.
    /// </summary>
    public enum DeserializationError
    {
        /// <summary>
        /// It all worked.
        /// </summary>
        NoError = 1,

        /// <summary>
        /// Invalid serialization format
        /// </summary>
        InvalidFormat = -1,

        /// <summary>
        /// Version of data loaded is different to the object requesting the data.
        /// </summary>
        WrongVersion = -2
    }
}
