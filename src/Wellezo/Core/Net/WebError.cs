namespace Wellezo.Core.Net
{
    /// <summary>
    /// Errors that a web request can end with.
    /// </summary>
    public enum WebError
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 1,

        /// <summary>
        /// An unclassified error.
        /// </summary>
        UnknownError = -1,

        /// <summary>
        /// No internet connection.
        /// </summary>
        NoInternet = -2,

        /// <summary>
        /// The host name could not be resolved.
        /// </summary>
        NoDns = -3,

        /// <summary>
        /// The request timed out.
        /// </summary>
        Timeout = -4,

        /// <summary>
        /// The connection was lost.
        /// </summary>
        [System.Obsolete("This has been replaced by NetworkingError, covering all low-level networking errors that occur even after retrying.")]
        ConnectionLost = -5,

        /// <summary>
        /// The server returned an error status.
        /// </summary>
        Status = -6,

        /// <summary>
        /// No progress was made within the progress timeout.
        /// </summary>
        ProgressTimeout = -7,

        /// <summary>
        /// The request was malformed.
        /// </summary>
        BadRequest = -8,

        /// <summary>
        /// The secure connection failed.
        /// </summary>
        SslError = -9,

        /// <summary>
        /// A low-level networking error.
        /// </summary>
        NetworkingError = -10,

        /// <summary>
        /// The request was canceled.
        /// </summary>
        Canceled = -11
    }
}
