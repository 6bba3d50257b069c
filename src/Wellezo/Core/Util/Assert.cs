/*
 * Provides development-time assertions and a job batcher. Each Assert check sends failures to
 * DoAssert, which either hands an AssertionException to a registered callback or throws it.
 * Batcher<TJob> collects jobs in a queue. On each heartbeat, Update drains the queue into batches
 * bounded by MaxBatchSize and MaxConcurrentBatches, raises OnBeforeBatch so handlers can cancel
 * jobs, and passes the rest to the run delegate, whose completion callback frees a slot and may
 * requeue jobs. The queue, running count and last-batch time are shared state, and OnJobDropped
 * reports jobs lost to queue overflow, cancellation or exhausted retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Wellezo.Core.Util
{
    // Note - you can change the UNDEFINED conditional with a #define so you can turn off any Assert
    // configuration you want to get rid of (eg, Equals or Null, which can be pretty noisy).
    // You can do so in a per-cs-file basis as well by defining the UNDEFINED at the top of the file.

    public class Assert
    {
        /// <summary>
        /// A single static handler shared by every assertion; when it is non-null, failures are
        /// reported to it instead of thrown, so execution continues past a failed check.
        /// </summary>
        private static Action<AssertionException> assertCallback;
        // The EnableAssertCallback allows us to enable firing an assert and some other behavior when unity unit tests are running
        // This gives us a way to detect if a unit test has failed. 
        public static void EnableAssertCallback(Action<AssertionException> callback)
        {
            // Replaces any callback registered earlier rather than adding to it.
            assertCallback = callback;
        }

        public static void DisableAssertCallback()
        {
            assertCallback = null;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this and the other checks below,
        /// including evaluation of their arguments, are compiled away in any file where UNDEFINED
        /// is not defined.
        /// </summary>
        [Conditional("UNDEFINED")]
        public static void True(bool b, string msg = null, params object[] args)
        {
            if (!b)
            {
                DoAssert("Statement not true.", msg, args);
            }
        }

        [Conditional("UNDEFINED")]
        public static void False(bool b, string msg = null, params object[] args)
        {
            if (b)
            {
                DoAssert("Statement not false.", msg, args);
            }
        }

        [Conditional("UNDEFINED")]
        public static void Null(object o, string msg = null, params object[] args)
        {
            if (o != null)
            {
                DoAssert("Object is not null, when it's supposed to be null.", msg, args);
            }
        }

        [Conditional("UNDEFINED")]
        public static void NotNull(object o, string msg = null, params object[] args)
        {
            if (o == null)
            {
                DoAssert("Object is null, when it's suppose to be not null.", msg, args);
            }
        }

        /// <summary>
        /// Compares with expected.Equals(actual), so boxed values must share a runtime type:
        /// Equal(1, 1L) fails because Int32.Equals rejects an Int64. A null expected with a
        /// non-null actual fails, and the message prints "null".
        /// </summary>
        [Conditional("UNDEFINED")]
        public static void Equal(object expected, object actual, string msg = null, params object[] args)
        {
            if (expected == null && actual == null) // If the values are both null, then they are equal.
            {
                return;
            }
            else if (expected == null || !expected.Equals(actual))
            {
                DoAssert(string.Format("{0} expected, but {1} actual.",
                    expected ?? "null",
                    actual ?? "null"),
                    msg, args);
            }
        }

        [Conditional("UNDEFINED"), System.Obsolete("Use Equal() instead.")]
        public static void Equals(object expected, object actual, string msg = null, params object[] args)
        {
            // See Equal.
        }

        /// <summary>
        /// Passes when notExpected is null and actual is not. When both are null it fails with
        /// "null is equal to expected". Otherwise it fails whenever notExpected.Equals(actual) is
        /// true.
        /// </summary>
        [Conditional("UNDEFINED")]
        public static void NotEqual(object notExpected, object actual, string msg = null, params object[] args)
        {
            if (notExpected == null && actual != null)
            {
                return;
            }
            else if (notExpected == null || notExpected.Equals(actual))
            {
                DoAssert(string.Format("{0} is equal to expected.",
                    actual ?? "null"),
                    msg, args);
            }
        }

        /// <summary>
        /// Fails on every call that is compiled in, which marks branches that should be
        /// unreachable.
        /// </summary>
        [Conditional("UNDEFINED")]
        public static void Fail(string msg = null, params object[] args)
        {
            DoAssert("Should not reach this point.", msg, args);
        }

        public static IEnumerator Becomes(object expected, Func<object> check, float time, string msg = null, params object[] args)
        {
            yield break;
        }

        /// <summary>
        /// A custom message replaces the default and is formatted with args through string.Format,
        /// so braces in it must be valid format items; the default message ignores args. Example:
        /// msg "id {0}" with args 7 yields "Assertion Failed! id 7".
        /// </summary>
        private static void DoAssert(string defaultMsg, string customMsg, params object[] args)
        {
            string message = string.Format(
                "Assertion Failed! {0}", customMsg != null ? string.Format(customMsg, args) : defaultMsg
                );

            // If the variable assertCallback is set we need to simply call the callback.
            if (assertCallback != null) {
                // The exception is created but not thrown, so control returns to the caller of the
                // failed check.
                assertCallback(new AssertionException(message));
            }
            // Otherwise we need to throw the exception as normal.
            else {
                throw new AssertionException(message);
            }
        }
    }

    /// <summary>
    /// Describes a job the batcher removed without running it; Batcher fills CancelReason only for
    /// the Canceled cause, from the reason a before-batch handler set.
    /// </summary>
    public class JobDroppedEventArgs<TJob> : System.EventArgs
    {
        public JobDroppedEventArgs(TJob job, JobDroppedCause cause, string cancelReason = null)
        {
            this.Job = job;
            this.Cause = cause;
            this.CancelReason = cancelReason;
        }

        public TJob Job { get; private set; }
        public JobDroppedCause Cause { get; private set; }
        public string CancelReason { get; private set; }
    }

    /// <summary>
    /// Wrapper handed to OnBeforeBatch handlers; setting IsCanceled removes the job from its batch
    /// and reports it through OnJobDropped with CancelReason.
    /// </summary>
    public class CancelableJob<TJob>
    {
        public CancelableJob(TJob job)
        {
            this.Job = job;
            this.IsCanceled = false;
            this.CancelReason = null;
        }

        public TJob Job { get; private set; }
        public bool IsCanceled { get; set; }
        public string CancelReason { get; set; }
    }

    public class JobBatchEventArgs<TJob> : System.EventArgs
    {
        public JobBatchEventArgs(IEnumerable<CancelableJob<TJob>> jobs)
        {
            // Jobs is the same list Update filters afterwards, so handlers' changes to its items
            // take effect.
            this.Jobs = jobs;
        }

        public IEnumerable<CancelableJob<TJob>> Jobs { get; private set; }
    }

    public class Batcher<TJob> : IDisposable
    {
        /// <summary>
        /// Carries a job's counted-retry total across requeues; jobs returned by DrainBatches are
        /// unwrapped and lose that count.
        /// </summary>
        private class QueuedJob
        {
            public QueuedJob(TJob job)
            {
                this.Job = job;
                this.Retries = 0;
            }

            public TJob Job { get; private set; }
            public int Retries { get; set; }
        }

        private BatcherSettings settings = null;

        private Queue<QueuedJob> queuedJobs = new Queue<QueuedJob>();
        /// <summary>
        /// Starting at 1970 makes the interval check in Update pass on the first call, since the
        /// elapsed time far exceeds any ordinary Interval.
        /// </summary>
        private DateTime timeOfLastBatch = new DateTime(1970, 1, 1);
        /// <summary>
        /// Number of batches handed to runJob whose completion callback has not run yet; both
        /// Update and DrainBatches stop at MaxConcurrentBatches.
        /// </summary>
        private int numRunning = 0;
        private bool disposed = false;
        /// <summary>
        /// Reentrancy guard: a handler or synchronous callback that calls Update during a drain
        /// returns at once instead of draining again.
        /// </summary>
        private bool updating = false;

        private readonly IHeartBeat heartBeat;
        private readonly RunJobRetryTypeDelegate<TJob> runJob;

        private EventHandler<JobDroppedEventArgs<TJob>> jobDropped;
        private EventHandler<JobBatchEventArgs<TJob>> beforeBatch;

        /// <summary>
        /// Subscribes Update to the heartbeat right away, and Dispose removes that subscription.
        /// Without settings, the limits are unbounded with a 5 second interval and 3 retries. The
        /// settings object is kept by reference, so the caller and the Batcher properties share
        /// changes.
        /// </summary>
        public Batcher(
            IHeartBeat heartBeat,
            RunJobRetryTypeDelegate<TJob> runJob,
            BatcherSettings settings = null
            )
        {
            if(settings == null)
            {
                settings = new BatcherSettings(int.MaxValue, int.MaxValue, int.MaxValue, 5f, 3);
            }
            this.settings = settings;

            this.runJob = runJob;
            this.heartBeat = heartBeat;
            heartBeat.HeartBeat += Update;
        }

        /// <summary>
        /// Adapts a delegate with a plain completion callback; completion always reports
        /// BatchRetryType.None, so its jobs are never requeued.
        /// </summary>
        public Batcher(
            IHeartBeat heartBeat,
            RunJobDelegate<TJob> runJob,
            BatcherSettings settings = null
            ) : this(heartBeat, (jobs, callback) => runJob(jobs, () => callback(BatchRetryType.None)), settings) {}

        /// <summary>
        /// Adapts a delegate that reports a bool: true becomes a CountedRetry subject to
        /// MaxRetries, false means the batch is done.
        /// </summary>
        public Batcher(
            IHeartBeat heartBeat,
            RunJobRetryDelegate<TJob> runJob,
            BatcherSettings settings = null
            ) : this(heartBeat, (jobs, callback) => runJob(jobs, retry => callback(retry ? BatchRetryType.CountedRetry : BatchRetryType.None)), settings) {}

        public event EventHandler<JobDroppedEventArgs<TJob>> OnJobDropped
        {
            add
            {
                // Handlers are added and removed under a lock. The raising code copies the
                // delegate to a local before its null check, so a removal between the check and
                // the call cannot leave it null.
                lock (this)
                {
                    jobDropped += value;
                }
            }

            remove
            {
                lock (this)
                {
                    jobDropped -= value;
                }
            }
        }

        public event EventHandler<JobBatchEventArgs<TJob>> OnBeforeBatch
        {
            add
            {
                lock (this)
                {
                    beforeBatch += value;
                }
            }

            remove
            {
                lock (this)
                {
                    beforeBatch -= value;
                }
            }
        }

        public int MaxQueuedJobs { 
            get { return settings.MaxQueuedJobs; } 
            set { settings.MaxQueuedJobs = value; } 
        }

        public int MaxConcurrentBatches
        {
            get { return settings.MaxConcurrentBatches; }
            set { settings.MaxConcurrentBatches = value; }
        }

        public int MaxBatchSize
        {
            get { return settings.MaxBatchSize; }
            set { settings.MaxBatchSize = value; }
        }

        public int MaxRetries
        {
            get { return settings.MaxRetries; }
            set { settings.MaxRetries = value; }
        }

        public float Interval 
        {
            get { return settings.Interval; }
            set { settings.Interval = value; }
        }


        public int QueuedJobs
        {
            get { return queuedJobs.Count(); }
        }

        public void Add(IEnumerable<TJob> jobs)
        {
            foreach (var job in jobs)
            {
                Add(job);
            }
        }

        public void Add(TJob job)
        {
            Add(new QueuedJob(job));
        }

        /// <summary>
        /// Resetting the last-batch time satisfies the interval condition, so a batch starts now if
        /// jobs are queued and a concurrency slot is free.
        /// </summary>
        public void SendBatchImmediately()
        {
            timeOfLastBatch = new DateTime(1970, 1, 1);
            Update();
        }

        /// <summary>
        /// Only unsubscribes from the heartbeat; queued jobs stay in place and can still be sent by
        /// calling Update or SendBatchImmediately.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                heartBeat.HeartBeat -= Update;
                disposed = true;
            }
        }

        /// <summary>
        /// Enforces MaxQueuedJobs by discarding the oldest jobs first and raising QueueSizeExceeded
        /// for each. Example: with MaxQueuedJobs 3 and three jobs queued, adding a fourth drops the
        /// front job and the count stays 3. MaxQueuedJobs must be at least 1, because at zero the
        /// loop dequeues an empty queue and Dequeue throws InvalidOperationException.
        /// </summary>
        private void Add(QueuedJob job)
        {
            while (queuedJobs.Count >= MaxQueuedJobs)
            {
                var dequeuedJob = queuedJobs.Dequeue();

                // Invoke the callback
                var onJobDropped = jobDropped;
                if (onJobDropped != null)
                {
                    var cause = JobDroppedCause.QueueSizeExceeded;
                    var args = new JobDroppedEventArgs<TJob>(dequeuedJob.Job, cause);
                    onJobDropped(this, args);
                }
            }

            queuedJobs.Enqueue(job);
        }

        /// <summary>
        /// Removes up to MaxBatchSize jobs from the front of allJobs, keeping queue order.
        /// </summary>
        private List<QueuedJob> PrepareBatch(Queue<QueuedJob> allJobs)
        {
            var jobs = new List<QueuedJob>(0);
            for (int i = 0; i < MaxBatchSize && allJobs.Count > 0; i++)
            {
                jobs.Add(allJobs.Dequeue());
            }

            return jobs;
        }

        private IEnumerable<TJob> ToJobs(IEnumerable<QueuedJob> jobs)
        {
            var unwrappedJobs = new List<TJob>(0);
            foreach (var job in jobs)
            {
                unwrappedJobs.Add(job.Job);
            }

            return unwrappedJobs;
        }

        private List<CancelableJob<TJob>> ToCancelableJobs(List<QueuedJob> jobs)
        {
            var cancelableJobs = new List<CancelableJob<TJob>>(jobs.Count);
            for (int i = 0; i < jobs.Count; i++)
            {
                cancelableJobs.Add(new CancelableJob<TJob>(jobs[i].Job));
            }

            return cancelableJobs;
        }

        /// <summary>
        /// Relies on both lists coming from the same batch in the same order, so index i names the
        /// same job in each. Canceled jobs are reported but not requeued.
        /// </summary>
        private List<QueuedJob> FilterOutCanceledJobs(List<CancelableJob<TJob>> cancelableJobs, List<QueuedJob> queuedJobs)
        {
            var uncanceledJobs = new List<QueuedJob>(queuedJobs.Count);

            for (int i = 0; i < cancelableJobs.Count; i++)
            {
                var cancelableJob = cancelableJobs[i];

                if (!cancelableJob.IsCanceled)
                {
                    uncanceledJobs.Add(queuedJobs[i]);
                }
                else
                {
                    var onJobDropped = jobDropped;
                    if (onJobDropped != null)
                    {
                        var args = new JobDroppedEventArgs<TJob>(cancelableJob.Job, JobDroppedCause.Canceled, cancelableJob.CancelReason);
                        onJobDropped(this, args);
                    }
                }
            }

            return uncanceledJobs;
        }

        /// <summary>
        /// Sending starts only when jobs are queued, a concurrency slot is free, and either a full
        /// batch is waiting or Interval seconds have passed. Example: MaxBatchSize 10, Interval 5,
        /// four jobs queued and the last batch 3 s ago sends nothing; at 6 s, all four go out in
        /// one batch.
        /// </summary>
        public void Update()
        {
            if (updating) return;

            updating = true;
            // Read once so the gate and the recorded batch time use the same instant.
            var currentTime = DateTime.Now; // Go easy on the clock
            bool startedBatch;
            Queue<QueuedJob> jobsToDrain;
            List<QueuedJob> jobs;
            List<CancelableJob<TJob>> cancelableJobs;

            if (queuedJobs.Count > 0 &&
                numRunning < MaxConcurrentBatches &&
                (queuedJobs.Count >= MaxBatchSize || (currentTime - timeOfLastBatch).TotalSeconds >= Interval))
            {

                startedBatch = false;
                // Jobs added during the drain, by handlers or by retry callbacks that complete
                // synchronously, collect in the fresh queue without disturbing the one being
                // drained.
                jobsToDrain = queuedJobs; // We want to send all queued jobs so just swap the two queues.
                queuedJobs = new Queue<QueuedJob>();

                try
                {
                    // Example: 25 jobs, MaxBatchSize 10, MaxConcurrentBatches 2, no batch running,
                    // and a runJob that completes later: two batches of 10 start and the remaining
                    // 5 wait for a later beat.
                    while (jobsToDrain.Count > 0 && numRunning < MaxConcurrentBatches)
                    {
                        jobs = PrepareBatch(jobsToDrain);
                        cancelableJobs = ToCancelableJobs(jobs);

                        var onBeforeBatch = beforeBatch;
                        if(onBeforeBatch != null)
                        {
                            var args = new JobBatchEventArgs<TJob>(cancelableJobs);
                            onBeforeBatch(this, args);
                            // Filtering happens only when a handler is attached; without one,
                            // every prepared job is sent.
                            jobs = FilterOutCanceledJobs(cancelableJobs, jobs);
                        }

                        // Counts as started even when every job was canceled, so the interval
                        // timer still restarts.
                        startedBatch = true;

                        if (jobs.Count > 0)
                        {
                            RunBatch(jobs);
                        }
                    }
                }
                finally
                {
                    // Anything that wasn't sent needs to get added back in
                    while (queuedJobs.Count > 0)
                    {
                        // Undrained jobs stay ahead of those added during the drain, so older jobs
                        // go first. This also runs when a handler or runJob throws, so leftover
                        // and newly added jobs are back in the queue before the exception
                        // propagates.
                        jobsToDrain.Enqueue(queuedJobs.Dequeue());
                    }
                    queuedJobs = jobsToDrain;
                    updating = false;
                }

                if (startedBatch)
                {
                    timeOfLastBatch = currentTime;
                }
            }

            updating = false;
        }

        /// <summary>
        /// numRunning rises after runJob returns, and the completion callback lowers it and handles
        /// retries. With CountedRetry, a job whose Retries has reached MaxRetries is dropped with
        /// MaxRetriesReached; otherwise the count rises and the job is requeued. Example:
        /// MaxRetries 3 allows four attempts, as Retries goes 0, 1, 2, 3 before the fourth failure
        /// drops the job.
        /// </summary>
        private void RunBatch(IEnumerable<QueuedJob> jobs)
        {
            runJob(ToJobs(jobs), (retry) =>
            {
                if (retry != BatchRetryType.None)
                {
                    foreach (var job in jobs)
                    {
                        if (retry == BatchRetryType.CountedRetry)
                        {
                            if (job.Retries >= MaxRetries)
                            {
                                var onJobDropped = jobDropped;
                                if (onJobDropped != null)
                                {
                                    var cause = JobDroppedCause.MaxRetriesReached;
                                    var args = new JobDroppedEventArgs<TJob>(job.Job, cause);
                                    onJobDropped(this, args);
                                }
                            }
                            else
                            {
                                // Requeueing goes through Add, so MaxQueuedJobs applies and a
                                // retried job can push out the oldest queued job.
                                job.Retries++;
                                Add(job); // Add puts the job in the queue
                            }
                        }
                        else
                        {
                            // Other non-None retry types requeue without touching the count, so
                            // they never exhaust MaxRetries.
                            Add(job); // Add puts the job in the queue
                        }
                    }
                }

                numRunning--;
            });

            numRunning++;
        }

        /// <summary>
        /// Lazily removes one batch of up to MaxBatchSize per MoveNext, without running it or
        /// counting it in numRunning; the caller takes over sending the yielded jobs.
        /// </summary>
        public System.Collections.Generic.IEnumerator<IEnumerable<TJob>> DrainBatches()
        {
            while (queuedJobs.Count > 0 && numRunning < MaxConcurrentBatches)
            {
                var jobsBatch = PrepareBatch(queuedJobs);
                yield return ToJobs(jobsBatch);
            }
        }
    }
}
