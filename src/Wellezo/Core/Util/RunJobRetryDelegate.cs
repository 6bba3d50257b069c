namespace Wellezo.Core.Util
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Method signature for running back with retry. This parameter can be used to tell a job queue that there was
    /// a known failure (timeout) and it should retry.
    /// </summary>
    /// <typeparam name="T">
    /// The type of object in your collection,
    /// or the flavor of job.
    /// you can use an enum here or whatnot.
    /// </typeparam>
    /// <param name="jobs">The collection of jobs to process.</param>
    /// <param name="callbackWithRetry">The method to call once finished. True if you want to retry.</param>
    public delegate void RunJobRetryDelegate<T>(IEnumerable<T> jobs, Action<bool> callbackWithRetry);
}
