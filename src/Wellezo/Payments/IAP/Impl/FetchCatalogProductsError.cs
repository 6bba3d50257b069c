namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// Error codes for Fetch Catalog Products.
    /// </summary>
    public enum FetchCatalogProductsError
    {
        /// <summary>
        /// Catalog request failed.
        /// </summary>
        RequestFailed = -2100,

        /// <summary>
        /// Catalog response returned an empty string.
        /// </summary>
        EmptyResponse = -2110,

        /// <summary>
        /// Invalid response (non-200 http status code).
        /// </summary>
        InvalidResponse = -2120,

        /// <summary>
        /// Catalog digest did not match the values in the FB userdata on the server.
        /// </summary>
        InvalidDigest = -2130,

        /// <summary>
        /// Catalog is empty.
        /// </summary>
        NoProducts = -2140
    }
}
