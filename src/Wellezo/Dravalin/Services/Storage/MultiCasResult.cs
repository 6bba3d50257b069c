/*
 * Batched counterpart of CasResult: CasResult entries keyed by BlobId, under an outer result that
 * covers the call as a whole.
 */
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
	public class MultiCasResult : Result<StorageError>
	{
		public MultiCasResult(Dictionary<BlobId, CasResult> blobs) : base()
		{
			Blobs = blobs;
		}

		public MultiCasResult(ErrorInfo<StorageError> error) : base(error)
		{
		}

		public Dictionary<BlobId, CasResult> Blobs { get; private set; }
	}
}
