namespace Wellezo.Core.Util
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Method signature for running a batch job.
    /// </summary>
    /// <typeparam name="T">
    /// The type of object in your collection,
    /// or the flavor of job.
    /// you can use an enum here or whatnot.
    /// </typeparam>
    /// <param name="jobs">The collection of jobs to process.</param>
    /// <param name="callback">The method to call once finished.</param>
    public delegate void RunJobDelegate<T>(IEnumerable<T> jobs, Action callback);
}
