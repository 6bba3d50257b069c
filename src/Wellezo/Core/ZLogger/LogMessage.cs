/*
 * Holds one log event as six values set only by the constructor; every setter is private and
 * nothing else writes them, so an instance does not change after creation.
 */
using System;
using System.Diagnostics;

namespace Wellezo.Core.ZLogger
{
	public class LogMessage
	{
		/// <summary>
		/// Stores each argument exactly as given, with no null checks.
		/// </summary>
		public LogMessage(LogLevel level, string name, string message, Exception exception, StackTrace logStackTrace, DateTime timeOccurred) 
		{
			this.Level = level;
			this.Name = name;
			this.Message = message;
			this.Exception = exception;
			this.LogStackTrace = logStackTrace;
			this.TimeOccurred = timeOccurred;
		}

		public LogLevel Level {
			get;
			private set;
		}
		
		public string Name {
			get;
			private set;
		}
		
		public string Message {
			get;
			private set;
		}
		
		public Exception Exception {
			get;
			private set;
		}

		public StackTrace LogStackTrace {
			get;
			private set;
		}
		
		public DateTime TimeOccurred {
			get;
			private set;
		}
	}
}
