namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// Error codes for Get Store Products.
    /// </summary>
    public enum FetchStoreProductsError
    {
        /// <summary>
        /// Store request returned an empty string.
        /// </summary>
        EmptyResponse = -2210,

        /// <summary>
        /// Store request returned non-200 StatusCode.
        /// </summary>
        InvalidResponse = -2220,

        /// <summary>
        /// Could not reach Facebook Store.
        /// </summary>
        CouldNotReachStore = -2230
    }
}
