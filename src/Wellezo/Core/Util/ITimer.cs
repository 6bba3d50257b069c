namespace Wellezo.Core.Util
{
    /// <summary>
    /// An object that you can cancel an execution of, as done by our ThreadDispatcher.StartTimer call.
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// Cancels the execution of this timer.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Restarts the timer with a new amount of time and This action. Thread Safe with
        /// ThreadDispatcher.Start Timer.
        /// </summary>
        /// <param name="newTime">The new time to set the timer to.</param>
        void RestartWithTime(float newTime);
    }
}
