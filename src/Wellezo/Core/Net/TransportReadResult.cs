/*
 * Outcome of one read: a byte count on success, or error details.
 */
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
	public class TransportReadResult : Result
	{
		public int BytesRead { get; private set; }

		public TransportReadResult(int bytesRead)
		{
			BytesRead = bytesRead;
		}

		public TransportReadResult(ErrorInfo errorInfo)
			: base(errorInfo)
		{
		}
	}
}
