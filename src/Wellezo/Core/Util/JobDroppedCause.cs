namespace Wellezo.Core.Util
{
    /// <summary>
    /// Provides the reason as to why a job was dropped.
    /// </summary>
    public enum JobDroppedCause
    {
        /// <summary>
        /// We more jobs than we are allowed to process.
        /// </summary>
        QueueSizeExceeded,

        /// <summary>
        /// Exceeded the number of max retries placed on the job queue.
        /// </summary>
        MaxRetriesReached,

        /// <summary>
        /// Canceled by the caller.
        /// </summary>
        Canceled
    }
}
