/*
 * Formats log entries as timestamped lines and writes them to the Unity console, using error,
 * warning or plain output depending on the level. Any exception is logged afterwards as its own
 * console entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Wellezo.Core.ZLogger
{
    public sealed class ConsoleAppender : IAppender
	{
        public ConsoleAppender()
        {

        }
	
        private static readonly Dictionary<LogLevel, string> levelIndicators = new Dictionary<LogLevel, string>() {
            { LogLevel.Trace, "TRACE" },
            { LogLevel.Debug, "DEBUG" },
            { LogLevel.Info, "INFO" },
            { LogLevel.Warn, "WARN" },
            { LogLevel.Error, "ERROR" }
        };

        public void WriteMessage(LogLevel level, string name, string message, System.Exception e = null)
        {
            // With an exception, the line ends in "- with exception:" so the entry logged next
            // reads as its continuation.
            string format = (e != null) ? "{0:yyyy-MM-dd HH:mm:ss.fffffffzzz} [{1}] {2}: {3} - with exception:" : "{0:yyyy-MM-dd HH:mm:ss.fffffffzzz} [{1}] {2}: {3}";
            // A level missing from this table throws KeyNotFoundException.
            string levelIndicator = ConsoleAppender.levelIndicators[level];
            // A null name or message drops the whole entry silently, including any exception.
            if (levelIndicator == null || name == null || message == null)
            {
                return;
            }
            // The placeholder order puts the name in brackets before the level, as in "[Net] WARN:
            // timeout".
            string text = string.Format(format, new object[]
			{
				DateTime.Now,
				name,
				levelIndicator,
				message
			});
            if (level == LogLevel.Error)
            {
                UnityEngine.Debug.LogError(text);
            }
            else
            {
                if (level == LogLevel.Warn)
                {
                    UnityEngine.Debug.LogWarning(text);
                }
                else
                {
                    UnityEngine.Debug.Log(text);
                }
            }
            if (e != null)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

    }
}
