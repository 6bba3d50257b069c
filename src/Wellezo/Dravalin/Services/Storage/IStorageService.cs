/*
 * Declares blob storage: creating, reading, saving, deleting and appending to blobs, one at a time
 * or in batches. A batch is chosen by blob ids, or by player ids together with a blob name. Save
 * and delete take an optional Cas of the kind the CasResult reads return, so a write can require
 * that the blob is unchanged; CasMismatch is the error for that case.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Storage
{
    public interface IStorageService
    {
        Task<CasResult> CreateBlob(BlobId blobId, BlobType type, string blobData, long? ttl);

        Task<BlobDataResult> GetBlob(BlobId blobId, BlobType type);

        Task<CasResult> GetBlobCas(BlobId blobId, BlobType type);

        Task<CasResult> SaveBlob(BlobId blobId, string blobData, Cas? cas, bool isPrivate, long? ttl);

        Task<Result<StorageError>> DeleteBlob(BlobId blobId, BlobType type, Cas? cas);

        Task<MultiBlobDataResult> GetBlobs(IEnumerable<BlobId> blobIds, bool isAppend);

        Task<MultiCasResult> GetBlobsCas(IEnumerable<BlobId> blobIds, bool isAppend);

        /// <summary>
        /// Reads the blob of the given name for each of the given players.
        /// </summary>
        Task<MultiBlobDataResult> GetBlobs(Pid[] pids, string blobName, bool isAppend);

        Task<MultiCasResult> GetBlobsCas(Pid[] pids, string blobName, bool isAppend);

        Task<AppendResult> AppendToBlob(BlobId blobId, string blobData, long? ttl);
    }

    public interface IStoragePackage
    {
        StorageServiceBase Service { get; }
    }
}
