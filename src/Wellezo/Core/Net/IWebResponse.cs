namespace Wellezo.Core.Net
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface describing a web response.
    /// </summary>
    public interface IWebResponse
    {
        /// <summary>
        /// Gets the response text.
        /// Forces convertion from bytes to a UTF-8 string.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets the raw bytes of response.
        /// </summary>
        byte[] Bytes { get; }

        /// <summary>
        /// Gets the HTTP Status code.
        /// </summary>
        int Status { get; }

        /// <summary>
        /// Gets the headers list.
        /// </summary>
        Dictionary<string, string> Headers { get; }

        /// <summary>
        /// Gets the header by name.
        /// </summary>
        /// <param name="headerName">The case-insensitive header name.</param>
        /// <returns>The header value.</returns>
        string GetHeader(string headerName);
    }
}
