namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// Used to indicate errors during serialization or deserialization of the catalog.
    /// </summary>
    public enum CatalogSerializerError
    {
        /// <summary>
        /// Unknown error during serialization/deserialization.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Deserialization was requested but no cached catalog was found.
        /// </summary>
        NoCacheFound = -2
    }
}
