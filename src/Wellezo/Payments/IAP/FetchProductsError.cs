namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Errors associated with retrieving store products.
    /// </summary>
    public enum FetchProductsError
    {
        /// <summary>
        /// IAP API not initialized.
        /// </summary>
        NotInitialized = -1000,

        /// <summary>
        /// Attempt to fetch products while fetch is already in progress.
        /// </summary>
        FetchingProductsAlreadyInProgress = -2000,

        /// <summary>
        /// Failed to fetch catalog.
        /// </summary>
        FetchCatalogFailed = -2100,

        /// <summary>
        /// Failed to fetch store products.
        /// </summary>
        FetchStoreProductsFailed = -2200
    }
}
