namespace Wellezo.Core.ZLogger
{
    /// <summary>
    /// Level of logging severity.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Log fine-grain debug message.
        /// </summary>
        Trace,

        /// <summary>
        /// Log course-grain debug messages.
        /// </summary>
        Debug,

        /// <summary>
        /// Log informational messages.
        /// </summary>
        Info,

        /// <summary>
        /// Log warnings.
        /// </summary>
        Warn,

        /// <summary>
        /// Log errors.
        /// </summary>
        Error
    }
}
