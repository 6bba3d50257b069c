namespace Wellezo.Core.ZLogger
{
    using System;

    /// <summary>
    /// Used to create appenders.
    /// </summary>
    /// <remarks>
    /// You can implement this interface if you'd like a custom log handler. Once you have
    /// a custom log handler, use Zlog.ConfigureLogger to point to your appender.
    /// </remarks>
    public interface IAppender
    {
        /// <summary>
        /// Actually write the message to the log destination.
        /// </summary>
        /// <param name="level">Severity of the message.</param>
        /// <param name="name">Module name of logger.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="e">The optional exception object if there is one.</param>
        void WriteMessage(LogLevel level, string name, string message, Exception e = null);
    }
}
