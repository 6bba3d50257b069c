namespace Wellezo.Core.Net
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Wraps the logic for sending a web request.
    /// </summary>
    public interface IWebRequest : IDisposable
    {
        /// <summary>
        /// Occurs when a request has been sent, but before the data has been transmitted.
        /// </summary>
        event EventHandler<WebRequestEventArgs> OnRequestStarted;

        /// <summary>
        /// Occurs when a request has encountered an error.
        /// </summary>
        event EventHandler<WebRequestEventArgs> OnError;

        /// <summary>
        /// Occurs when a request has been successfully completed.
        /// </summary>
        event EventHandler<WebRequestEventArgs> OnSuccess;

        /// <summary>
        /// Gets or sets the Url of the request.
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// Gets or sets the method of the request.
        /// </summary>
        WebMethod Method { get; set; }

        /// <summary>
        /// Gets the headers list.
        /// </summary>
        Dictionary<string, string> Headers { get; }

        /// <summary>
        /// Gets the age of the web request in seconds.
        /// </summary>
        float Age { get; }

        /// <summary>
        /// Gets or sets the time after which this network request is considered dead.
        /// </summary>
        float Timeout { get; set; }

        /// <summary>
        /// Gets or sets a timeout for progress to be made sending data up or getting data down.
        /// This prevents very large payloads from timing out when the connection is actually
        /// making good headway; while still timing out requests that don't generate much data.
        /// </summary>
        float ProgressTimeout { get; set; }

        /// <summary>
        /// Gets or sets the bytes of the request.
        /// </summary>
        byte[] Bytes { get; set; }

        /// <summary>
        /// Gets or sets the text of the request.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not OnSuccess occurs when a request actually has been sent.
        /// </summary>
        /// <remarks>
        /// Useful for late-binding objects that might be holding completion and need to have
        /// our callback routed to them instead.
        /// </remarks>
        bool HoldCompletion { get; set; }

        /// <summary>
        /// Send this request.
        /// </summary>
        /// <returns>The HTTP response.</returns>
        Task<WebResult> Send();

        /// <summary>
        /// Determines whether or nor the request has been sent.
        /// You can't query for progress or error if the request is inactive.
        /// </summary>
        /// <returns>True, if the request has been sent.</returns>
        bool HasSent();

        /// <summary>
        /// Gets the progress of the request.
        /// </summary>
        float Progress { get; }

        /// <summary>
        /// Gets the upload progress of the request.
        /// </summary>
        float UploadProgress { get; }
    }
}
