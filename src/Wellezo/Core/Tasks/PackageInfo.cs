/*
 * Tasks package name and version; consts are copied into callers at build.
 */
namespace Wellezo.Core.Tasks
{
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Core.Tasks";
        public const string PackageVersion = "1.0.14";
    }
}
