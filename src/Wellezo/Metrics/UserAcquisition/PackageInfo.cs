namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// Provides namespaces and version details.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// Package name.
        /// </summary>
        public const string PackageName = "Wellezo.Metrics.UserAcquisition";

        /// <summary>
        /// Version.
        /// </summary>
        public const string PackageVersion = "2.5.7";
    }
}
