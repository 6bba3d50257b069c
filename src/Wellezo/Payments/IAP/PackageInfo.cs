namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Exposes Package namespace and version information.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// Package name.
        /// </summary>
        public const string PackageName = "Wellezo.Payments.IAP";

        /// <summary>
        /// Version.
        /// </summary>
        public const string PackageVersion = "1.12.4";
    }
}
