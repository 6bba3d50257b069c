/*
 * Holds the limits a Batcher reads on each check; the Batcher properties write through to this
 * instance, so every holder of it sees their changes.
 */
namespace Wellezo.Core.Util
{
    public class BatcherSettings
    {
        /// <summary>
        /// The defaults leave queue, concurrency and batch size unbounded.
        /// </summary>
        public BatcherSettings(
            int maxQueuedJobs = int.MaxValue,
            int maxConcurrentBatches = int.MaxValue,
            int maxBatchSize = int.MaxValue,
            float interval = 5f,
            int maxRetries = 3
            )
        {
            this.MaxQueuedJobs = maxQueuedJobs;
            this.MaxConcurrentBatches = maxConcurrentBatches;
            this.MaxBatchSize = maxBatchSize;
            this.Interval = interval;
            this.MaxRetries = maxRetries;
        }
        public int MaxQueuedJobs { get; set; }
        public int MaxConcurrentBatches { get; set; }
        public int MaxBatchSize { get; set; }
        public int MaxRetries { get; set; }
        public float Interval { get; set; }
    }
}
