namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Collect info about payment process.
    /// </summary>
    [System.ObsoleteAttribute("InAppPurchaseStatus is deprecated, as it duplicates the functionality of TransactionError.", false)]
    public enum InAppPurchaseStatus
    {
        /// <summary>
        /// An unknown error.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// No error detected.
        /// </summary>
        Success = 1,

        /// <summary>
        /// Generic failure.
        /// </summary>
        Failed = 2,

        /// <summary>
        /// Facebook Connect not initialized.
        /// </summary>
        InitializationError = -1000,

        /// <summary>
        /// Failed to get FB Products data.
        /// </summary>
        ProductsNotFound = -2000,

        /// <summary>
        /// Out Products not found for this Product ID.
        /// </summary>
        PurchasableItemNotFound = -2100,

        /// <summary>
        /// Failed to get store product.
        /// </summary>
        GetStoreProductFailure = -3000,

        /// <summary>
        /// Payment service error.
        /// </summary>
        ReceiptValidationError = -4000,

        /// <summary>
        /// Failed to purchase.
        /// </summary>
        PurchaseError = -5000
    }
}
