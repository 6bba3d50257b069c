namespace Wellezo.Core.Util
{
    using System;

    /// <summary>
    /// Collect and run actions on the update loop.
    /// </summary>
    public interface IThreadDispatcher : IDisposable
    {
        /// <summary>
        /// Register an action to be executed on the next update loop.
        /// </summary>
        /// <param name="action">The action, or method you want to run.</param>
        void Invoke(Action action);

        /// <summary>
        /// Register a timer with a one-time callback.
        /// </summary>
        /// <param name="delaySeconds">The time to wait after start to dispatch our action.</param>
        /// <param name="action">The action to perform when time has elapsed.</param>
        /// <returns>The timer object that can be used to cancel or restart the timer.</returns>
        ITimer StartTimer(float delaySeconds, Action action);

        /// <summary>
        /// Generate a heartbeat object so you can subscribe to game loop events.
        /// </summary>
        /// <returns>The heartbeat object.</returns>
        IHeartBeat GenerateHeartBeat();
    }
}
