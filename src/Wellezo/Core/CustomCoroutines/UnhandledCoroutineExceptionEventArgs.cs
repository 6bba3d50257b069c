/*
 * Carries an exception that reached the outermost coroutine unhandled, together with the coroutine
 * stack captured when it stopped.
 */
using System;

namespace Wellezo.Core.CustomCoroutines
{
    public class UnhandledCoroutineExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }
        public CoroutineStack Stack { get; private set; }

        public UnhandledCoroutineExceptionEventArgs(Exception exception, CoroutineStack stack)
        {
            Exception = exception;
            Stack = stack;
        }
    }
}
