/*
 * Outcome of a batched read: the outer result can succeed while each BlobId maps to its own
 * BlobDataResult, which may carry its own error.
 */
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
	public class MultiBlobDataResult : Result<StorageError>
	{
		public MultiBlobDataResult(Dictionary<BlobId, BlobDataResult> blobs) : base()
		{
			Blobs = blobs;
		}

		public MultiBlobDataResult(ErrorInfo<StorageError> error) : base(error)
		{
		}

		public Dictionary<BlobId, BlobDataResult> Blobs { get; private set; }
	}
}
