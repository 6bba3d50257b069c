/*
 * Wraps one blob read: BlobData on success, or a StorageError, in which case Blob stays null.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
	public class BlobDataResult : Result<StorageError>
	{
		public BlobDataResult(BlobData value) : base()
		{
			Blob = value;
		}

		public BlobDataResult(ErrorInfo<StorageError> error) : base(error)
		{

		}

		public BlobData Blob { get; private set; }
	}
}
