/*
 * Name and version constants, inlined into any assembly that references them.
 */
namespace Wellezo.Core.JsonUtil
{
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Core.JsonUtil";
        public const string PackageVersion = "1.0.5";
    }
}
