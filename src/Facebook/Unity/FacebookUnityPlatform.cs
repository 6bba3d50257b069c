/*
 * Internal platform enum where Unknown is explicitly zero and the remaining members follow from
 * one.
 */
namespace Facebook.Unity
{
    internal enum FacebookUnityPlatform 
    {
        Unknown = 0,
        Android,
        IOS,
        WebGL,
        WebPlayer,
    }
}
