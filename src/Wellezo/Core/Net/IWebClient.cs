namespace Wellezo.Core.Net
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A class to centralize all web service requests for our app.
    /// </summary>
    public interface IWebClient : IDisposable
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
        /// Gets or sets an action that rewrites an IWebResult at the WebClientManager level.
        /// </summary>
        /// <remarks>
        /// Useful for converting HTTP Responses into more specific behaviors.
        /// Such as returned remote configurations should stage a client restart.
        /// </remarks>
        Action<IWebRequest> RewriteHook { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not OnSuccess occurs when a request actually has been sent.
        /// </summary>
        /// <remarks>
        /// Useful for late-binding objects that might be holding completion and need to have
        /// our callback routed to them instead.
        /// </remarks>
        bool HoldCompletion { get; set; }

        /// <summary>
        /// Create a new web request with the specified URL.
        /// </summary>
        /// <param name="url">The URL for the request.</param>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The web request that you requested.</returns>
        IWebRequest CreateRequest(string url, Dictionary<string, string> parameters);

        /// <summary>
        /// Create a new web request with the specified URL.
        /// </summary>
        /// <param name="method">The web request method to use.</param>
        /// <param name="url">The URL for the request.</param>
        /// <param name="payload">The payload to send with the request.</param>
        /// <returns>The web request that you requested.</returns>
        IWebRequest CreateRequest(WebMethod method, string url, byte[] payload);
    }
}
