/*
 * Net package name and version, held as compile-time string constants.
 */
namespace Wellezo.Core.Net
{
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Core.Net";
        public const string PackageVersion = "1.1.12";
    }
}
