namespace Wellezo.Core.Tasks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs asynchronous bodies one at a time, in the order they were given: each body starts once
    /// the task of the one before it has ended, however it ended. The lock is not reentrant: a
    /// body that waits on another body of the same lock never finishes.
    /// </summary>
    public class TaskLock
    {
        private readonly object sync = new object();
        private Task tail = Task.FromResult(true);

        public Task Lock(Func<Task> body)
        {
            return Enqueue(previous => previous.ContinueWith(
                antecedent => body(),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).Unwrap());
        }

        public Task<T> Lock<T>(Func<Task<T>> body)
        {
            return Enqueue(previous => previous.ContinueWith(
                antecedent => body(),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).Unwrap());
        }

        /// <summary>
        /// The tail moves on before the body starts, so a body that calls Lock again queues behind
        /// itself instead of running at once.
        /// </summary>
        private TTask Enqueue<TTask>(Func<Task, TTask> start) where TTask : Task
        {
            TaskCompletionSource<bool> released = new TaskCompletionSource<bool>();
            Task previous;
            lock (sync)
            {
                previous = tail;
                tail = released.Task;
            }

            TTask task = start(previous);
            task.ContinueWith(
                antecedent => released.SetResult(true),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return task;
        }
    }
}
