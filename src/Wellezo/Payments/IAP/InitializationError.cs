namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// InitializationErrors
    /// </summary>
    [System.ObsoleteAttribute("InitializationError is deprecated.  Initialization is now automatic.", false)]
    public enum InitializationError
    {
        /// <summary>
        /// Null session.
        /// </summary>
        NullSession = -1100,

        /// <summary>
        /// Store service failed.
        /// </summary>
        StoreInitializationFailed = -1200,

        /// <summary>
        /// Fetch Products failed.
        /// </summary>
        FetchProductsFailed = -1300
    }
}
