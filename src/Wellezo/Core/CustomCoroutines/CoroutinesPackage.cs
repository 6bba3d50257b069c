/*
 * Creates one Coroutines instance from a dispatcher and adapters; disposing the package disposes
 * that instance and, through it, the adapters.
 */
using Wellezo.Core.Util;
using System;

namespace Wellezo.Core.CustomCoroutines
{
    public class CoroutinesPackage : IDisposable, ICoroutinesPackage
    {
        public Coroutines Coroutines { get; private set; }

        public CoroutinesPackage(IThreadDispatcher threadDispatcher, params ICoroutineAdapter[] coroutineAdapters)
        {
            Coroutines = new Coroutines(threadDispatcher, coroutineAdapters);
        }

        public void Dispose()
        {
            Coroutines.Dispose();
        }
    }
}
