namespace Wellezo.Core.Util
{
    using System;

    /// <summary>
    /// Raised, or passed to the assert callback, when an Assert check fails.
    /// </summary>
    public class AssertionException : Exception
    {
        public AssertionException(string message)
            : base(message)
        {
        }
    }
}
