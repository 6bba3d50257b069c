// Unity engine stand-in: Debug, writing the log to the console (the player prints it).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Where the log goes; the host may point it elsewhere.
		public static Action<LogType, string> logHandler = (type, text) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);

		public static void Log(object message)
		{
			logHandler(LogType.Log, Convert.ToString(message));
		}

		public static void Log(object message, Object context)
		{
			// The context object is ignored in this stub, as in the LogWarning and LogError
			// overloads below; Unity keeps it with the log entry so the editor can highlight that
			// object.
			Log(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			logHandler(LogType.Warning, Convert.ToString(message));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			logHandler(LogType.Error, Convert.ToString(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			logHandler(LogType.Exception, exception.ToString());
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				logHandler(LogType.Assert, "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				logHandler(LogType.Assert, Convert.ToString(message));
			}
		}

	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
