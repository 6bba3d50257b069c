namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// Configure tracker environment to use.
    /// </summary>
    public enum TrackerEnvironment
    {
        /// <summary>
        /// To use Sandbox environment.
        /// </summary>
        Sandbox,

        /// <summary>
        /// To use Production environment.
        /// </summary>
        Production
    }
}
