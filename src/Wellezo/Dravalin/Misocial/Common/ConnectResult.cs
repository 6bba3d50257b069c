using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Misocial.Common
{
	/// <summary>
	/// Result returned by an IChannel's Connect method.
	/// </summary>
	public class ConnectResult: Result<ConnectError>
	{
		/// <summary>
		/// constructor when using default error info.
		/// </summary>
		public ConnectResult(Snid snid)
			: base()
		{
			// The Snid is recorded on success too, so callers can tell which channel a result
			// belongs to.
			Snid = snid;
		}

        /// <summary>
		/// constructor for an error result.
		/// </summary>
		public ConnectResult(ConnectError error, Snid snid, string message = null, ErrorInfo innerError = null, System.Exception e = null)
			: base(new ErrorInfo<ConnectError>(error, message, innerError, e))
		{
			// The message, inner error and exception are all wrapped into the error info.
			Snid = snid;
		}

		/// <summary>
		/// Snid.
		/// </summary>
		public Snid Snid { get; private set; }
	}
}
