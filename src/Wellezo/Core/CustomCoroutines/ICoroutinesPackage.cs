namespace Wellezo.Core.CustomCoroutines
{
    using System;

    /// <summary>
    /// This interface is our dependency injection package for CustomCoroutines.
    /// It will give you access to the CustomCoroutines functions.
    /// </summary>
    /// <example>
    /// // Grab the ICoroutinesPackage instance from whereever
    /// ICoroutinesPackage package = factory.Get<ICoroutinesPackage>();
    ///
    /// // Using the HeartBeat() wait type will execute the surrounding code after the next HeartBeat event
    /// package.Coroutines.RunOnHeartBeat(this.EveryFrameJob);
    /// </example>
    public interface ICoroutinesPackage : IDisposable
    {
        /// <summary>
        /// Get the Coroutines interface object for starting and stopping coroutines.
        /// </summary>
        Coroutines Coroutines { get; }
    }
}
