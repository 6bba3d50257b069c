namespace Wellezo.Core.Util
{
    using System;

    /// <summary>
    /// An object that's supposed to be used to perform
    /// actions the OnUpdate step of the game loop.
    /// </summary>
    public interface IHeartBeat : IDisposable
    {
        /// <summary>
        /// This event is triggered once per game loop.
        /// </summary>
        event Action HeartBeat;
    }
}
