namespace Wellezo.Core.Util
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Same as RunJobRetryDelegate, but with the ability to provide what kind of retry to do based on the failure
    /// encountered by calling layers. Supports not counting the retry as a failure for the purpose of grossly
    /// large waits for servers to come online in the case of massive downtime.
    /// </summary>
    /// <typeparam name="T">The job type to operate on</typeparam>
    /// <param name="jobs">An enumerable collection of jobs.</param>
    /// <param name="callbackWithRetry">An Action with a parameter indicating what kind of retry to do, if any.</param>
    public delegate void RunJobRetryTypeDelegate<T>(IEnumerable<T> jobs, Action<BatchRetryType> callbackWithRetry);
}
