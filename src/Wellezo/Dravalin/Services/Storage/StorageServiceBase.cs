/*
 * Abstract asynchronous contract for blob storage keyed by BlobId; each operation returns a
 * Result<StorageError> subtype carrying either its value or the error.
 */
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Storage
{
    public abstract class StorageServiceBase : IStorageService
    {
        public abstract Task<CasResult> CreateBlob(BlobId blobId, BlobType type, string blobData, long? ttl);

        public abstract Task<BlobDataResult> GetBlob(BlobId blobId, BlobType type);

        public abstract Task<CasResult> GetBlobCas(BlobId blobId, BlobType type);

        /// <summary>
        /// Takes an isPrivate flag where the other calls take a BlobType; cas and ttl are nullable,
        /// so callers may omit them.
        /// </summary>
        public abstract Task<CasResult> SaveBlob(BlobId blobId, string blobData, Cas? cas, bool isPrivate, long? ttl);

        public abstract Task<Result<StorageError>> DeleteBlob(BlobId blobId, BlobType type, Cas? cas);

        public abstract Task<MultiBlobDataResult> GetBlobs(IEnumerable<BlobId> blobIds, bool isAppend);

        public abstract Task<MultiCasResult> GetBlobsCas(IEnumerable<BlobId> blobIds, bool isAppend);

        /// <summary>
        /// These overloads name one blobName across several users' Pids instead of full BlobIds,
        /// yet results still key by BlobId.
        /// </summary>
        public abstract Task<MultiBlobDataResult> GetBlobs(Pid[] pids, string blobName, bool isAppend);

        public abstract Task<MultiCasResult> GetBlobsCas(Pid[] pids, string blobName, bool isAppend);

        public abstract Task<AppendResult> AppendToBlob(BlobId blobId, string blobData, long? ttl);
    }
}
