/*
 * Exception used to stop a coroutine whose timeout elapsed; it keeps that coroutine and names its
 * wrapped enumerator's runtime type.
 */
using System;

namespace Wellezo.Core.CustomCoroutines
{
    public class CoroutineTimeoutException : Exception
    {
        public CustomCoroutine TimedOutCoroutine { get; private set; }

        public CoroutineTimeoutException(CustomCoroutine enumerator) :
            base("Coroutine has timed out: " + enumerator.WrappedEnum.GetType().FullName)
        {
            TimedOutCoroutine = enumerator;
        }
    }
}
