namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Platform Operating Systems.
    /// </summary>
    public enum OS
    {
        /// <summary>
        /// Apple iPhone, or iOS devices.
        /// </summary>
        IOS,

        /// <summary>
        /// Android operating system device.
        /// </summary>
        Android,

        /// <summary>
        /// Web only.
        /// </summary>
        Web,

        /// <summary>
        /// Windows operating system device.
        /// </summary>
        Windows,

        /// <summary>
        /// Unknown operating system.
        /// </summary>
        Unknown
    }
}
