namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Platform Stores.
    /// </summary>
    public enum Store
    {
        /// <summary>
        /// Apple iTunes.
        /// </summary>
        Apple,

        /// <summary>
        /// Android GooglePlay.
        /// </summary>
        GooglePlay,

        /// <summary>
        /// Amazon.
        /// </summary>
        Amazon,

        /// <summary>
        /// Facebook.
        /// </summary>
        Facebook,

        /// <summary>
        /// Microsoft.
        /// </summary>
        Microsoft,

        /// <summary>
        /// Simulator.
        /// </summary>
        Simulator,

        Unknown
    }
}
