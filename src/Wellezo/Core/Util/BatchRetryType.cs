namespace Wellezo.Core.Util
{
    /// <summary>
    /// Defines the behavior when there's a failure in processing a job batch.
    /// </summary>
    public enum BatchRetryType
    {
        /// <summary>
        /// Cease trying to process this batch of jobs to prevent infinite loops.
        /// </summary>
        None,

        /// <summary>
        /// Count this attempt to prevent infinite loops.
        /// </summary>
        CountedRetry,

        /// <summary>
        /// Don't count this attempt to do things like wait for an provider for death.
        /// </summary>
        UncountedRetry
    }
}
