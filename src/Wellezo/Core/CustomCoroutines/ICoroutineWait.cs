namespace Wellezo.Core.CustomCoroutines
{
    using System;
    using Wellezo.Core.Util;

    /// <summary>
    /// The ICoroutineWait object is necessary to be able to process a yield statement.
    /// You can create your own ICoroutineWait and pass it into a yield statement to create custom behaviors.
    /// </summary>
    public interface ICoroutineWait
    {
        /// <summary>
        /// Determine if the wait condition is complete.
        /// </summary>
        /// <returns>True once the wait condition is complete.</returns>
        bool IsDone();

        /// <summary>
        /// Kills the wait condition.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Register resume callback, implement this in custom class.
        /// </summary>
        /// <param name="callback">The next yield will call this.</param>
        /// <param name="threadDispatcher">Make sure you call back using us.</param>
        void NotifyWhenDone(Action callback, IThreadDispatcher threadDispatcher);
    }
}
