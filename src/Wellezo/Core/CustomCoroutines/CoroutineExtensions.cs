namespace Wellezo.Core.CustomCoroutines
{
    using System.Collections.Generic;
    using System.Collections;
    using System;
    using Wellezo.Core.Tasks;
	using System.Threading.Tasks;

	/// <summary>
	/// Coroutine extensions. 
	/// </summary>
	public static class CoroutineExtensions
    {
		/// <summary>
		/// Sets a callback to be called when coroutine throws an exception that can be cast to type E. This is not
		/// reliable on error if you nest coroutines, it is suggested you use the graph version of this callback to be
		/// safe.
		/// </summary>
		/// <returns>The catch.</returns>
		/// <param name="coroutine">Coroutine.</param>
		/// <param name="catchCallback">Catch callback.</param>
		/// <typeparam name="E">The 1st type parameter.</typeparam>
		public static CustomCoroutine TryCatch<E>(this IEnumerator coroutine, Action<E> catchCallback) where E : Exception
        {
            // Wrap returns the same CustomCoroutine for an enumerator already wrapped and not yet
            // stopped, so callbacks added here build up on that one instance rather than on a
            // copy.
            return CustomCoroutine.Wrap(coroutine).TryCatch(catchCallback);
        }

		/// <summary>
		/// Sets a callback to be called when the coroutine times out.
		/// </summary>
		/// <returns>The timeout.</returns>
		/// <param name="coroutine">Coroutine to be modified.</param>
		/// <param name="time">Time until timeout callback is executed.</param>
		/// <param name="callback">Callback to call on timeout.</param>
		public static CustomCoroutine OnTimeout(this IEnumerator coroutine, float time, Action<CoroutineTimeoutException> callback)
        {
            // The timeout is set before the catch is registered, so the callback receives the
            // CoroutineTimeoutException that Stop raises once the timer fires.
            return SetTimeout(coroutine, time).TryCatch(callback);
        }

		/// <summary>
		/// Sets a callback to be called when coroutine throws an exception that can be cast to type E. This also gives
		/// the trace of the coroutine down to where the exception was thrown.
		/// </summary>
		/// <returns>The catch.</returns>
		/// <param name="coroutine">Coroutine.</param>
		/// <param name="catchCallback">Catch callback which gives a stack trace of where the error was thrown.</param>
		/// <typeparam name="E">The 1st type parameter.</typeparam>
		public static CustomCoroutine TryCatch<E>(this IEnumerator coroutine, Action<E, CoroutineStack> catchCallback) where E : Exception
        {
            // The CoroutineStack passed to the callback is the one built in Stop just before the
            // finish callbacks run.
            return CustomCoroutine.Wrap(coroutine).TryCatch(catchCallback);
        }

        /// <summary>
        /// Finally the specified coroutine and callback. Always called whether an exception was thrown or not.
        /// </summary>
        /// <param name="coroutine">Coroutine.</param>
        /// <param name="callback">Callback.</param>
        public static CustomCoroutine Finally(this IEnumerator coroutine, Action callback)
        {
            // The callback is queued on the thread dispatcher, so it runs after Stop returns and
            // not inside it.
            return CustomCoroutine.Wrap(coroutine).Finally(callback);
        }

        /// <summary>
        /// Triggered then the coroutine is complete. A null exception indicates that the coroutine executed
        /// successfully.
        /// </summary>
        /// <returns>The finished.</returns>
        /// <param name="coroutine">Coroutine.</param>
        /// <param name="callback">Callback.</param>
        public static CustomCoroutine OnFinished(this IEnumerator coroutine, Action<Exception> callback)
        {
            // If the coroutine has already run, the callback is still dispatched, with the stored
            // exception or null.
            return CustomCoroutine.Wrap(coroutine).OnFinished(callback);
        }

		/// <summary>
		/// Sets the timeout of a coroutine in seconds.
		/// </summary>
		/// <returns>The timeout.</returns>
		/// <param name="coroutine">Coroutine to be modified.</param>
		/// <param name="time">Maximum time this coroutine can run. 0 indicates no time limit.</param>
		public static CustomCoroutine SetTimeout(this IEnumerator coroutine, float time)
        {
            // A time of 0 switches the timeout off, and setting it after Start restarts or cancels
            // the live timer.
            CustomCoroutine wrappedCoroutine = CustomCoroutine.Wrap(coroutine);
            wrappedCoroutine.Timeout = time;
            return wrappedCoroutine;
        }

        /// <summary>
        /// The returned task always completes with true once the source task ends, whether it
        /// faulted, was canceled or succeeded.
        /// </summary>
        public static Task IgnoreExceptions(this Task task)
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

            task.Callback(antecedent => {
                src.SetResult(true);
            });

            return src.Task;
        }
    }
}
