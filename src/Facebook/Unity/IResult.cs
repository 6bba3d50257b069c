namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// The base result returned by every SDK call.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error string, if any.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Gets the parsed result.
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result text.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the call was cancelled.
        /// </summary>
        bool Cancelled { get; }
    }
}
