/*
 * Name and version constants; consts compile into callers, so rebuild them after edits.
 */
namespace Wellezo.Core.CustomCoroutines
{
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Core.CustomCoroutines";
        public const string PackageVersion = "1.1.7";
    }
}
