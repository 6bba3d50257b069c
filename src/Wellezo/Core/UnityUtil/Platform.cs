namespace Wellezo.Core.UnityUtil
{
    /// <summary>
    /// The platform the app runs on.
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// Unknown is last rather than 0, so a default-initialized Platform is iOS.
        /// </summary>
        iOS,
        Android,
        Amazon,
        Windows,
        Web,
        Editor,
        Unknown
    }
}
