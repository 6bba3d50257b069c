namespace Wellezo.Core.Tasks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Continuations for tasks. Each callback runs synchronously on the thread that completes the
    /// task, or at once when the task has already completed, so a task completed on the main
    /// thread calls back on the main thread.
    ///
    /// Callback always runs the callback and leaves the antecedent's outcome to it.
    /// CallbackOrForwardErrors runs the callback only after success; a fault or cancellation of
    /// the antecedent, or an exception thrown by the callback, is passed on to the returned task
    /// (or to the given completion source) instead.
    /// </summary>
    public static class CallbackExtensions
    {
        public static Task Callback(this Task task, Action<Task> callback)
        {
            return task.ContinueWith(callback, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static Task Callback<T>(this Task<T> task, Action<Task<T>> callback)
        {
            return task.ContinueWith(callback, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static Task<TOut> Callback<TIn, TOut>(this Task<TIn> task, Func<Task<TIn>, TOut> callback)
        {
            return task.ContinueWith(callback, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Calls back with timedOut false when the task ends first, or with true when
        /// timeoutSeconds pass first; only the first of the two calls back. A timeout of 0 or
        /// less waits for the task however long it takes. The timeout is counted on a timer
        /// thread, so a timed-out callback runs there.
        /// </summary>
        public static Task CallbackWithTimeout(this Task task, Action<Task, bool> callback, float timeoutSeconds)
        {
            if (timeoutSeconds <= 0f)
            {
                return task.Callback(antecedent => callback(antecedent, false));
            }

            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            int calledBack = 0;
            Action<bool> finish = timedOut =>
            {
                if (Interlocked.Exchange(ref calledBack, 1) != 0)
                {
                    return;
                }

                try
                {
                    callback(task, timedOut);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            };

            task.Callback(antecedent => finish(false));
            Task.Delay(TimeSpan.FromSeconds(timeoutSeconds)).Callback(delay => finish(true));
            return done.Task;
        }

        public static Task<TOut> CallbackOrForwardErrors<TOut>(this Task task, Func<Task, TOut> callback)
        {
            TaskCompletionSource<TOut> src = new TaskCompletionSource<TOut>();
            task.CallbackOrForwardErrors(src, antecedent => src.SetResult(callback(antecedent)));
            return src.Task;
        }

        public static Task<TOut> CallbackOrForwardErrors<TOut>(this Task task, Func<Task, Task<TOut>> callback)
        {
            TaskCompletionSource<TOut> src = new TaskCompletionSource<TOut>();
            task.CallbackOrForwardErrors(src, antecedent => Forward(callback(antecedent), src));
            return src.Task;
        }

        public static Task<TOut> CallbackOrForwardErrors<TIn, TOut>(this Task<TIn> task, Func<Task<TIn>, TOut> callback)
        {
            TaskCompletionSource<TOut> src = new TaskCompletionSource<TOut>();
            task.CallbackOrForwardErrors(src, callback);
            return src.Task;
        }

        public static Task<TOut> CallbackOrForwardErrors<TIn, TOut>(this Task<TIn> task, Func<Task<TIn>, Task<TOut>> callback)
        {
            TaskCompletionSource<TOut> src = new TaskCompletionSource<TOut>();
            task.CallbackOrForwardErrors(src, antecedent => Forward(callback((Task<TIn>)antecedent), src));
            return src.Task;
        }

        public static Task CallbackOrForwardErrors<TIn>(this Task<TIn> task, Func<Task<TIn>, Task> callback)
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();
            task.CallbackOrForwardErrors(src, antecedent => Forward(callback((Task<TIn>)antecedent), src));
            return src.Task;
        }

        /// <summary>
        /// Sets the source to the callback's value.
        /// </summary>
        public static void CallbackOrForwardErrors<TIn, TOut>(this Task<TIn> task, TaskCompletionSource<TOut> src, Func<Task<TIn>, TOut> callback)
        {
            task.CallbackOrForwardErrors(src, antecedent => src.SetResult(callback((Task<TIn>)antecedent)));
        }

        /// <summary>
        /// The callback is expected to complete the source itself.
        /// </summary>
        public static void CallbackOrForwardErrors<TSrc>(this Task task, TaskCompletionSource<TSrc> src, Action<Task> callback)
        {
            task.Callback(antecedent =>
            {
                if (antecedent.IsFaulted)
                {
                    src.TrySetException(antecedent.Exception.InnerExceptions);
                    return;
                }
                if (antecedent.IsCanceled)
                {
                    src.TrySetCanceled();
                    return;
                }

                try
                {
                    callback(antecedent);
                }
                catch (Exception e)
                {
                    src.TrySetException(e);
                }
            });
        }

        /// <summary>
        /// Completes the source as the inner task completes; a null inner task cancels it.
        /// </summary>
        private static void Forward<T>(Task inner, TaskCompletionSource<T> src)
        {
            if (inner == null)
            {
                src.TrySetCanceled();
                return;
            }

            inner.CallbackOrForwardErrors(src, antecedent =>
            {
                Task<T> typed = antecedent as Task<T>;
                src.TrySetResult(typed != null ? typed.Result : default(T));
            });
        }
    }
}
