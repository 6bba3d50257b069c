namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Use which environment to hit for the IAP receipt validation service.
    /// </summary>
    public enum Environment
    {
        /// <summary>
        /// Use the Development URL.
        /// </summary>
        Development,

        /// <summary>
        /// Use the Staging URL.
        /// </summary>
        Staging,

        /// <summary>
        /// Use the Smoke URL.
        /// </summary>
        Smoke,

        /// <summary>
        /// Use the Production URL.
        /// </summary>
        Production
    }
}
