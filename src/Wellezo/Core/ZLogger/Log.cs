/*
 * Gives each type argument T its own static Logger, built from typeof(T) and reached through
 * Instance. It also declares static Trace, Debug, Info, Warn and Error methods, each in plain,
 * generic and params forms and each with exception variants. Every one of those carries
 * [Conditional("UNDEFINED")], so the compiler removes calls to it, including evaluation of their
 * arguments, unless the calling code defines that symbol. The message-first exception overloads
 * are marked Obsolete and name the exception-first overload to use instead.
 */
using System;
using System.Diagnostics;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Each closed type such as Log&lt;Foo&gt; or Log&lt;Bar&gt; gets a separate copy of the static
	/// field, so which Logger a caller reaches is chosen by the type argument it writes.
	/// </summary>
	public static class Log<T>
	{

		/// <summary>
		/// Initialized once per closed Log&lt;T&gt; during its type initialization, which the
		/// runtime runs a single time, so every caller using the same T shares this instance.
		/// </summary>
		private static readonly Logger log = new Logger(typeof(T));	


		/// <summary>
		/// Returns the same Logger on every call for a given T, since the readonly field is never
		/// reassigned after initialization.
		/// </summary>
		public static Logger Instance
		{
			get
			{
				return log;
			}
		}

		/* Start base set of calls */

		[Conditional("UNDEFINED")]
		public static void TraceParams(string message, params object[] substitutions)
		{
		}

		/// <summary>
		/// The symbol is checked where the call is written, not in this assembly:
		/// Log&lt;Foo&gt;.Trace("x") disappears from the caller's compiled code when that code does
		/// not define UNDEFINED.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void Trace(string message)
		{
		}

		/// <summary>
		/// The one-to-three-argument generic forms take typed parameters, so a kept call passes
		/// value types without boxing them or allocating an array.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void Trace<A>(string message, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B>(string message, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B, C>(string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// The Params forms take any number of substitution values, and the compiler builds the
		/// object[] at the call site; when the call is removed, that array is never allocated.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void DebugParams(string message, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug(string message)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A>(string message, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A, B>(string message, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A, B, C>(string message, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void InfoParams(string message, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info(string message)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A>(string message, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A, B>(string message, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A, B, C>(string message, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void WarnParams(string message, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn(string message)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A>(string message, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B>(string message, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B, C>(string message, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void ErrorParams(string message, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error(string message)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error<A>(string message, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error<A, B>(string message, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error<A, B, C>(string message, A a, B b, C c)
		{
		}

		/* Start exception versions */

		[Obsolete("Use TraceParams(Exception, string, params object[])")]
		[Conditional("UNDEFINED")]
		public static void TraceParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void TraceParams(Exception e, string message, params object[] substitutions)
		{
		}

		/// <summary>
		/// Obsolete without the error flag, so a call compiles with a warning. Trace("msg", ex)
		/// reaches this method because Trace&lt;A&gt;(string, A) with A = Exception has the same
		/// parameter types, and C# breaks that tie in favor of the non-generic method.
		/// </summary>
		[Obsolete("Use Trace(Exception, string)")]
		[Conditional("UNDEFINED")]
		public static void Trace(string message, Exception e)
		{
		}

		/// <summary>
		/// Preferred form: with the exception first, the generic Trace&lt;A&gt;(string, A) cannot
		/// match, because an Exception argument does not convert to string.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void Trace(Exception e, string message)
		{
		}

		/// <summary>
		/// Trace("msg", ex, 5) binds here, not to Trace&lt;A, B&gt;(string, A, B). After inference
		/// both take (string, Exception, int), and C# prefers the overload whose declared parameter
		/// is Exception over one declared as a type parameter.
		/// </summary>
		[Obsolete("Use Trace(Exception, string, A)")]
		[Conditional("UNDEFINED")]
		public static void Trace<A>(string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A>(Exception e, string message, A a)
		{
		}

		[Obsolete("Use Trace(Exception, string, A, B)")]
		[Conditional("UNDEFINED")]
		public static void Trace<A, B>(string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B>(Exception e, string message, A a, B b)
		{
		}

		[Obsolete("Use Trace(Exception, string, A, B, C)")]
		[Conditional("UNDEFINED")]
		public static void Trace<A, B, C>(string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B, C>(Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Debug, Info, Warn and Error repeat the Trace pattern: an Obsolete message-first method
		/// paired with its exception-first replacement, all conditional on UNDEFINED.
		/// </summary>
		[Obsolete("Use DebugParams(Exception, string, params object[])")]
		[Conditional("UNDEFINED")]
		public static void DebugParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void DebugParams(Exception e, string message, params object[] substitutions)
		{
		}

		[Obsolete("Use Debug(Exception, string)")]
		[Conditional("UNDEFINED")]
		public static void Debug(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug(Exception e, string message)
		{
		}

		[Obsolete("Use Debug(Exception, string, A)")]
		[Conditional("UNDEFINED")]
		public static void Debug<A>(string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A>(Exception e, string message, A a)
		{
		}

		[Obsolete("Use Debug(Exception, string, A, B)")]
		[Conditional("UNDEFINED")]
		public static void Debug<A, B>(string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A, B>(Exception e, string message, A a, B b)
		{
		}

		[Obsolete("Use Debug(Exception, string, A, B, C)")]
		[Conditional("UNDEFINED")]
		public static void Debug<A, B, C>(string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug<A, B, C>(Exception e, string message, A a, B b, C c)
		{
		}

		[Obsolete("Use InfoParams(Exception, string, params object[])")]
		[Conditional("UNDEFINED")]
		public static void InfoParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void InfoParams(Exception e, string message, params object[] substitutions)
		{
		}

		[Obsolete("Use Info(Exception, string)")]
		[Conditional("UNDEFINED")]
		public static void Info(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info(Exception e, string message)
		{
		}

		[Obsolete("Use Info(Exception, string, A)")]
		[Conditional("UNDEFINED")]
		public static void Info<A>(string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A>(Exception e, string message, A a)
		{
		}

		[Obsolete("Use Info(Exception, string, A, B)")]
		[Conditional("UNDEFINED")]
		public static void Info<A, B>(string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A, B>(Exception e, string message, A a, B b)
		{
		}

		[Obsolete("Use Info(Exception, string, A, B, C)")]
		[Conditional("UNDEFINED")]
		public static void Info<A, B, C>(string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info<A, B, C>(Exception e, string message, A a, B b, C c)
		{
		}

		[Obsolete("Use WarnParams(Exception, string, params object[])")]
		[Conditional("UNDEFINED")]
		public static void WarnParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void WarnParams(Exception e, string message, params object[] substitutions)
		{
		}

		[Obsolete("Use Warn(Exception, string)")]
		[Conditional("UNDEFINED")]
		public static void Warn(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn(Exception e, string message)
		{
		}

		[Obsolete("Use Warn(Exception, string, A)")]
		[Conditional("UNDEFINED")]
		public static void Warn<A>(string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A>(Exception e, string message, A a)
		{
		}

		[Obsolete("Use Warn(Exception, string, A, B)")]
		[Conditional("UNDEFINED")]
		public static void Warn<A, B>(string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B>(Exception e, string message, A a, B b)
		{
		}

		[Obsolete("Use Warn(Exception, string, A, B, C)")]
		[Conditional("UNDEFINED")]
		public static void Warn<A, B, C>(string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B, C>(Exception e, string message, A a, B b, C c)
		{
		}

		[Obsolete("Use ErrorParams(Exception, string, params object[])")]
		[Conditional("UNDEFINED")]
		public static void ErrorParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void ErrorParams(Exception e, string message, params object[] substitutions)
		{
		}

		[Obsolete("Use Error(Exception, string)")]
		[Conditional("UNDEFINED")]
		public static void Error(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error(Exception e, string message)
		{
		}

		[Obsolete("Use Error(Exception, string, A)")]
		[Conditional("UNDEFINED")]
		public static void Error<A>(string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error<A>(Exception e, string message, A a)
		{
		}

		[Obsolete("Use Error(Exception, string, A, B)")]
		[Conditional("UNDEFINED")]
		public static void Error<A, B>(string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Error<A, B>(Exception e, string message, A a, B b)
		{
		}

		[Obsolete("Use Error(Exception, string, A, B, C)")]
		[Conditional("UNDEFINED")]
		public static void Error<A, B, C>(string message, Exception e, A a, B b, C c)
		{
		}

		/// <summary>
		/// Three typed arguments is the most any overload here takes, so more values must go
		/// through ErrorParams.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void Error<A, B, C>(Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Unlike every other method in this class, LogOnce has no Conditional attribute, so calls
		/// to it stay in the caller's compiled code and their arguments are always evaluated.
		/// </summary>
		public static void LogOnce(LogLevel level, string message)
		{
		}
	}
}
