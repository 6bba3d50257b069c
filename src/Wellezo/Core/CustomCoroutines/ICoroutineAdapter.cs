namespace Wellezo.Core.CustomCoroutines
{
    using System;

    /// <summary>
    /// Optional interface you can use to implement extendible coroutine behaviors.
    /// </summary>
    public interface ICoroutineAdapter : IDisposable
    {
        /// <summary>
        /// Convert yield statement into an ICoroutineWait object, if possible.
        /// </summary>
        /// <param name="obj">The object to be converted.</param>
        /// <returns>The scoroutine wait, or null if the conversion was impossible.</returns>
        ICoroutineWait Convert(object obj);
    }
}
