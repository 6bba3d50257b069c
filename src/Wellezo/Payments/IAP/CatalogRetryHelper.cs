namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Hints to the catalog service to retry getting catalog userdata.
    /// </summary>
    [System.ObsoleteAttribute("The CatalogRetryHelper enum is deprecated.  While currently still functional, the capability to change the behavior to something other than retries with delay will be removed in the future.")]
    public enum CatalogRetryHelper
    {
        /// <summary>
        /// Retry 3 times with no delay.
        /// </summary>
        RetryThreeTimesWithNoDelay,

        /// <summary>
        /// Retry indefinitely with delay.
        /// </summary>
        IndefiniteRetriesWithDelay
    }
}
