/*
 * Carries an append's outcome: the blob's new length on success, or a StorageError through the
 * error constructor.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
	public class AppendResult : Result<StorageError>
	{
		public AppendResult(long newLength) : base()
		{
			NewLength = newLength;
		}

		public AppendResult(ErrorInfo<StorageError> error) : base(error)
		{
		}

		public long NewLength { get; private set; }
	}
}
