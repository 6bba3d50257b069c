/*
 * Talks to a remote storage service with JSON requests to create, read, save, delete and append
 * per-user blobs, and to read many blobs in one call. Each single-blob operation builds a path
 * with MakeUrl and wraps its body with Payload. It sends the request through the injected service
 * client and maps the reply with GetResultData, which finds the entry at data[blobName][userId]
 * and turns it into a success value or an ErrorInfo. Multi-blob reads go through two generic
 * GetBlobs helpers, which fill a result object made by the caller through a per-entry callback.
 * GetStorageError is the shared rule that decides whether an entry holds an error and which
 * StorageError it maps to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.JsonUtil;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Storage
{
    /// <summary>
    /// Both fields are readonly and set once in the constructor, so calls do not depend on each
    /// other.
    /// </summary>
    public class StorageService : StorageServiceBase
    {
        /// <summary>
        /// Sends every request; each public operation returns the task from RequestJson, continued
        /// by a step that maps the reply.
        /// </summary>
        private readonly IServiceClient serviceClient;
        /// <summary>
        /// Supplies WellezoAppId, the path segment right after storage/v1/app in every URL built
        /// here.
        /// </summary>
        private readonly ServicesSettings settings;

        public StorageService(IServiceClient serviceClient, ServicesSettings settings)
        {
            this.serviceClient = serviceClient;
            this.settings = settings;
        }

        public override Task<CasResult> CreateBlob(BlobId blobId, BlobType type, string blobData, long? ttl)
        {
            // A null ttl is sent as 0; after Payload wraps it, the body is {"payload": {"ttl":
            // ..., "value": blobData}}.
            var payload = Payload(new Dictionary<string, object>
            {
                {"ttl", ttl == null ? 0 : ttl.Value},
                {"value", blobData}
            });
            var url = MakeUrl(blobId, type);

            return serviceClient.RequestJson(url, Wellezo.Core.Net.WebMethod.Post, payload)
                .CallbackOrForwardErrors(task =>
                {
                    // Passing AlreadyExists as the default means an unrecognized create error is
                    // reported as AlreadyExists, because GetResultData swaps Unknown for this
                    // default.
                    return GetCasResult(task.Result, blobId, StorageError.AlreadyExists);
                });
        }

        /// <summary>
        /// Shared mapping for replies whose success entry holds data.cas; GetResultData finds the
        /// user's entry and this lambda reads only the cas string from it.
        /// </summary>
        private CasResult GetCasResult(ServiceClientResult<Dictionary<string, object>> content, BlobId blobId, StorageError defaultError)
        {
            return GetResultData(content, blobId, defaultError,
                json =>
                {
                    // A missing cas key throws, which GetResultData catches and turns into
                    // InternalError.
                    var data = json.GetDictionaryOrDefault("data");
                    var cas = new Cas(data.GetStringOrThrow("cas"));
                    return new CasResult(cas);
                },
                error =>
                {
                    return new CasResult(error);
                });
        }

        public override Task<BlobDataResult> GetBlob(BlobId blobId, BlobType type)
        {
            // With casOnly false the full blob is requested, so both cas and blob must be present
            // under the entry's data.
            return GetBlob(blobId, type, false)
                .CallbackOrForwardErrors(task =>
                {
                    return GetResultData(task.Result, blobId, StorageError.Unknown,
                    json =>
                    {
                        var data = json.GetDictionaryOrDefault("data");
                        var cas = new Cas(data.GetStringOrThrow("cas"));
                        var blob = data.GetStringOrThrow("blob");
                        return new BlobDataResult(new BlobData(blob, cas));
                    },
                    error =>
                    {
                        return new BlobDataResult(error);
                    });
                });
        }

        public override Task<CasResult> GetBlobCas(BlobId blobId, BlobType type)
        {
            // With casOnly true the query ?cas-only=1 is added, and the reply is read with the
            // same cas-only mapping used by create and save.
            return GetBlob(blobId, type, true)
                .CallbackOrForwardErrors(task =>
                {
                    return GetCasResult(task.Result, blobId, StorageError.Unknown);
                });
        }

        private Task<ServiceClientResult<Dictionary<string, object>>> GetBlob(BlobId blobId, BlobType type, bool casOnly)
        {
            var url = MakeUrl(blobId, type);
            if (casOnly)
            {
                // The query is appended after MakeUrl builds the bare path, e.g.
                // storage/v1/app/A/blob/save/user/42?cas-only=1.
                url += "?cas-only=1";
            }

            return serviceClient.RequestJson(url, Wellezo.Core.Net.WebMethod.Get, null);
        }

        public override Task<CasResult> SaveBlob(BlobId blobId, string blobData, Cas? cas, bool isPrivate, long? ttl)
        {
            // A null cas is sent as an empty string, so the cas key is always present in the body.
            var payload = Payload(new Dictionary<string, object>
            {
                {"ttl", ttl == null ? 0 : ttl.Value},
                {"value", blobData},
                {"cas", cas == null ? string.Empty : cas.Value.ToStringInvariant()}
            });

            // The type comes from isPrivate, so this method only writes to Private or Regular
            // paths.
            var url = MakeUrl(blobId, isPrivate ? BlobType.Private : BlobType.Regular);
            return serviceClient.RequestJson(url, Wellezo.Core.Net.WebMethod.Put, payload)
                .CallbackOrForwardErrors(task =>
                {
                    return GetCasResult(task.Result, blobId, StorageError.Unknown);
                });
        }

        public override Task<Result<StorageError>> DeleteBlob(BlobId blobId, BlobType type, Cas? cas)
        {
            var url = MakeUrl(blobId, type);
            // With no cas, no body is sent; with one, only the cas string is wrapped in the
            // payload.
            var payload = cas == null ? null : Payload(new Dictionary<string, object> {{"cas", cas.Value.ToStringInvariant()}});
            return serviceClient.RequestJson(url, Wellezo.Core.Net.WebMethod.Delete, payload)
                .CallbackOrForwardErrors(task =>
                    {
                        // With DoesNotExist as the default, an unrecognized delete error is
                        // reported as a missing blob; the success lambda ignores the entry's
                        // contents.
                        return GetResultData(task.Result, blobId, StorageError.DoesNotExist,
                        json =>
                        {
                            var success = Result<StorageError>.Success();
                            return success;
                        },
                        error =>
                        {
                            return Result<StorageError>.Error(error);
                        });
                    });
        }

        public override Task<MultiBlobDataResult> GetBlobs(IEnumerable<BlobId> blobIds, bool isAppend)
        {
            // The empty map is filled by the callback below as each entry is read, and this same
            // instance is returned on success.
            var result = new MultiBlobDataResult(new Dictionary<BlobId, BlobDataResult>(0));

            return this.GetBlobs(result, blobIds, isAppend, false,
                (blobId, data) =>
                {
                    // This is an indexer assignment, so a blobId listed twice overwrites its
                    // earlier entry instead of throwing.
                    result.Blobs[blobId] = GetBlobDataResult(data);
                },
                error =>
                {
                    return new MultiBlobDataResult(error);
                });
        }

        public override Task<MultiCasResult> GetBlobsCas(IEnumerable<BlobId> blobIds, bool isAppend)
        {
            var result = new MultiCasResult(new Dictionary<BlobId, CasResult>(0));

            return this.GetBlobs(result, blobIds, isAppend, true,
                (blobId, data) =>
                {
                    result.Blobs[blobId] = GetCasResult(data);
                },
                error =>
                {
                    return new MultiCasResult(error);
                });
        }

        public override Task<MultiBlobDataResult> GetBlobs(Pid[] pids, string blobName, bool isAppend)
        {
            var result = new MultiBlobDataResult(new Dictionary<BlobId, BlobDataResult>(0));

            return this.GetBlobs(result, pids, blobName, isAppend, false,
                (pid, data) =>
                {
                    // Keys are rebuilt as BlobId(pid, blobName), so every entry in this result
                    // shares one blob name.
                    result.Blobs[new BlobId(pid, blobName)] = GetBlobDataResult(data);
                },
                error =>
                {
                    return new MultiBlobDataResult(error);
                });
        }

        public override Task<MultiCasResult> GetBlobsCas(Pid[] pids, string blobName, bool isAppend)
        {
            var result = new MultiCasResult(new Dictionary<BlobId, CasResult>(0));

            return this.GetBlobs(result, pids, blobName, isAppend, true,
                (pid, data) =>
                {
                    result.Blobs[new BlobId(pid, blobName)] = GetCasResult(data);
                },
                error =>
                {
                    return new MultiCasResult(error);
                });
        }

        /// <summary>
        /// Posts all user ids and blob names as two parallel lists, then reads
        /// data[blobName][userId] for each blobId and hands that entry to populateResult. Example:
        /// app A, isAppend true and isCasOnly true give
        /// storage/v1/app/A/appendBlobs/users/get?cas-only=1.
        /// </summary>
        private Task<T> GetBlobs<T>(
            T result,
            IEnumerable<BlobId> blobIds,
            bool isAppend,
            bool isCasOnly,
            Action<BlobId, Dictionary<string, object>> populateResult,
            Func<ErrorInfo<StorageError>, T> errorFunc)
        {
            var url = string.Format(
                "storage/v1/app/{0}/{1}/users/get{2}",
                settings.WellezoAppId,
                isAppend ? "appendBlobs" : "blobs",
                isCasOnly ? "?cas-only=1" : string.Empty);

            var pids = new List<string>(0);
            var names = new List<string>(0);
            // blobIds is walked here and again when the reply is read, so it must yield the same
            // items in the same order both times.
            foreach (var blobId in blobIds)
            {
                pids.Add(blobId.UserId.ToString());
                names.Add(blobId.BlobName);
            }

            var payload = Payload(new Dictionary<string, object>
			{
				{"ids", pids},
				{"blob-names", names}
			});

            return serviceClient.RequestJson(
                url,
                Wellezo.Core.Net.WebMethod.Post,
                payload)
                .CallbackOrForwardErrors(task =>
				{
					// A failed request fails the whole batch; unlike GetResultData, this path does
					// not parse the error body for per-entry statuses.
					if (!task.Result.IsSuccessful)
					{
						return errorFunc.Invoke(new ErrorInfo<StorageError>(StorageError.InternalError, "Error communicating with service.", task.Result.ErrorInfo, null));
					}

					// A missing key for any entry throws, drops the partly filled result and
					// returns one InternalError for the batch; service errors for single entries
					// are instead kept per entry by the populate callbacks.
					try
					{
						var json = task.Result.ResponseValue;
						var data = json.GetDictionaryOrThrow("data");
						foreach (var blobId in blobIds)
						{
							var blobResult = data.GetDictionaryOrThrow(blobId.BlobName);
							var playerResult = blobResult.GetDictionaryOrThrow(blobId.UserId.ToString());
							populateResult(blobId, playerResult);
						}

						return result;
					}
					catch (Exception e)
					{
						return errorFunc(new ErrorInfo<StorageError>(StorageError.InternalError, "Could not read data from multi blob get operation.", null, e));
					}
				});
        }

        /// <summary>
        /// Reads one blob name for many users: the name goes in the path and only ids go in the
        /// body. Example: app A, blobName save and isAppend false give
        /// storage/v1/app/A/blob/save/users/get, with the singular blob segment where the other
        /// helper uses blobs.
        /// </summary>
        private Task<T> GetBlobs<T>(
            T result,
            Pid[] pids,
            string blobName,
            bool isAppend,
            bool casOnly,
            Action<Pid, Dictionary<string, object>> populateResult,
            Func<ErrorInfo<StorageError>, T> errorFunc)
        {
            var url = string.Format(
                "storage/v1/app/{0}/{2}/{1}/users/get{3}",
                settings.WellezoAppId,
                blobName,
                isAppend ? "appendBlob" : "blob",
                casOnly ? "?cas-only=1" : string.Empty);

            var ids = new List<string>(pids.Length);

            // Ids are sent in pids order, and the reply is read back by walking pids in the same
            // order.
            for (var i = 0; i < pids.Length; i++)
            {
                ids.Add(pids[i].ToString());
            }

            var payload = Payload(new Dictionary<string, object>
			{
				{"ids", ids}
			});

            return serviceClient.RequestJson(
                url,
                    Wellezo.Core.Net.WebMethod.Post,
                    payload)
                .CallbackOrForwardErrors(task =>
				{
					if (!task.Result.IsSuccessful)
					{
						return errorFunc.Invoke(new ErrorInfo<StorageError>(StorageError.InternalError, "Error communicating with service.", task.Result.ErrorInfo, null));
					}

					try
					{
						var json = task.Result.ResponseValue;
						var data = json.GetDictionaryOrThrow("data");
						for (var i = 0; i < pids.Length; i++)
						{
							// The reply is nested by blob name first and user id second, the same
							// shape the other helper reads.
							var playerResult = data.GetDictionaryOrThrow(blobName).GetDictionaryOrThrow(pids[i].ToString());
							populateResult(pids[i], playerResult);
						}

						return result;
					}
					catch (Exception e)
					{
						return errorFunc(new ErrorInfo<StorageError>(StorageError.InternalError, "Could not read data from multi blob get operation.", null, e));
					}
				});
        }

        /// <summary>
        /// Maps one entry of a multi-blob reply; an error entry keeps only its StorageError with no
        /// reason text, and a success entry needs both cas and blob under data.
        /// </summary>
        private BlobDataResult GetBlobDataResult(Dictionary<string, object> playerResult)
        {
            var storageError = GetStorageError(playerResult);
            if (storageError != null)
            {
                return new BlobDataResult(new ErrorInfo<StorageError>(storageError.Value, null, null, null));
            }

            var data = playerResult.GetDictionaryOrThrow("data");
            var cas = new Cas(data.GetStringOrThrow("cas"));
            var blob = data.GetStringOrThrow("blob");
            return new BlobDataResult(new BlobData(blob, cas));
        }

        /// <summary>
        /// Cas-only counterpart of GetBlobDataResult; no default is applied here, so an Unknown
        /// error stays Unknown.
        /// </summary>
        private CasResult GetCasResult(Dictionary<string, object> playerResult)
        {
            var storageError = GetStorageError(playerResult);
            if (storageError != null)
            {
                return new CasResult(new ErrorInfo<StorageError>(storageError.Value, null, null, null));
            }

            var data = playerResult.GetDictionaryOrThrow("data");
            var cas = new Cas(data.GetStringOrThrow("cas"));
            return new CasResult(cas);
        }

        /// <summary>
        /// Returns null for any entry whose status_code is not exactly the string "0.0"; for that
        /// status it maps the error_data fields to a StorageError.
        /// </summary>
        private StorageError? GetStorageError(Dictionary<string, object> playerResult)
        {
            var statusCode = playerResult.GetStringOrThrow("status_code");
            if (statusCode == "0.0")
            {
                // The deleteWithCas check runs before the reason switch, so an "Incorrect CAS"
                // entry maps to CasMismatch whatever the reason says.
                var deleteErrors = playerResult.GetDictionaryOrDefault("error_data").GetString("deleteWithCas");
                if(deleteErrors == "Incorrect CAS")
                {
                    return StorageError.CasMismatch;
                }

                var reason = playerResult.GetDictionaryOrDefault("error_data").GetString("reason");
                switch(reason)
                {
                    case "No data.":
                        return StorageError.DoesNotExist;
                    // A create that found data already present is reported as a CAS mismatch.
                    case "Post save.Cannot create.Data present.":
                        return StorageError.CasMismatch;
                    default:
                        // Any other reason becomes Unknown, which single-blob callers may replace
                        // with their own default in GetResultData.
                        return StorageError.Unknown;
                }
            }

            return null;
        }

        public override Task<AppendResult> AppendToBlob(BlobId blobId, string blobData, long? ttl)
        {
            var payload = Payload(new Dictionary<string, object>
            {
                {"ttl", ttl == null ? 0 : ttl.Value},
                {"value", blobData}
            });
            // Appending always uses the appendBlob path with PUT.
            var url = MakeUrl(blobId, BlobType.Append);
            return serviceClient.RequestJson(url, Wellezo.Core.Net.WebMethod.Put, payload)
                .CallbackOrForwardErrors(
                    task =>
                    {
                        return GetResultData(task.Result, blobId, StorageError.Unknown,
                        json =>
                        {
                            // The success callback receives the user's entry, not the root reply,
                            // so appendBlobSize is read from that entry and must read as a long.
                            var size = json.GetLongOrThrow("appendBlobSize");
                            return new AppendResult(size);
                        },
                        error =>
                        {
                            return new AppendResult(error);
                        });
                    });
        }

        private Dictionary<string, object> Payload(object payload)
        {
            // Every request body is nested under one payload key, e.g. {"payload": {"cas":
            // "..."}}.
            var request = new Dictionary<string, object>
            {
                {"payload", payload}
            };

            return request;
        }

        /// <summary>
        /// Maps a single-blob reply: chooses which JSON to read, finds the user's entry and calls
        /// exactly one of successFunc or errorFunc.
        /// </summary>
        private T GetResultData<T>(
            ServiceClientResult<Dictionary<string, object>> content,
            BlobId blobId,
            StorageError defaultError,
            Func<Dictionary<string, object>, T> successFunc,
            Func<ErrorInfo<StorageError>, T> errorFunc)
        {
            Dictionary<string, object> json;

            if (content.IsSuccessful)
            {
                json = content.ResponseValue;
            }
            else
            {
                // A failed request may still carry a JSON body with per-entry status, so its text
                // is parsed; a missing response, or a body that is not a JSON object, gives
                // InternalError carrying the client's ErrorInfo.
                json = content.Response != null ? Wellezo.Core.JsonUtil.Json.Deserialize(content.Response.Text) as Dictionary<string, object> : null;
                if (json == null)
                {
                    return errorFunc(new ErrorInfo<StorageError>(StorageError.InternalError,
                            "Response data was not JSON.", 
                            content.ErrorInfo, null));
                }
            }

            try
            {
                // The lookup path is data, then blob name, then user id string; a missing level at
                // any point throws and ends in the catch below.
                var data = json.GetDictionaryOrThrow("data");
                var blobResult = data.GetDictionaryOrThrow(blobId.BlobName);
                var playerResult = blobResult.GetDictionaryOrThrow(blobId.UserId.ToString());

                var storageError = GetStorageError(playerResult);

                if (storageError != null)
                {   
                    // Fall back to a default value if we could not determine
                    // an error condition.
                    if (storageError == StorageError.Unknown && storageError != null)
                    {
                        // For example, CreateBlob passes AlreadyExists, so Unknown becomes
                        // AlreadyExists there; GetBlob passes Unknown, which leaves it unchanged.
                        storageError = defaultError;
                    }

                    // The service's reason text is passed on as the error message.
                    var reason = playerResult.GetDictionaryOrDefault("error_data").GetString("reason");

                    return errorFunc(new ErrorInfo<StorageError>(storageError.Value, reason, null, null));
                }

                // Exceptions thrown inside successFunc are also caught below and become
                // InternalError.
                return successFunc(playerResult);
            }
            catch (Exception e)
            {
                return errorFunc(new ErrorInfo<StorageError>(StorageError.InternalError, "Could not deserialize standard storage response.", null, e));
            }
        }

        /// <summary>
        /// Example: app A, name save, user 42 and Regular give storage/v1/app/A/blob/save/user/42;
        /// the type segment comes before the blob name.
        /// </summary>
        private string MakeUrl(BlobId blobId, BlobType blobType)
        {
            var type = BlobTypeToString(blobType);
            var url = string.Format(
                "storage/v1/app/{0}/{3}/{1}/user/{2}",
                settings.WellezoAppId,
                blobId.BlobName,
                blobId.UserId.ToString(),
                type);
            return url;
        }

        /// <summary>
        /// Maps each of the three handled blob types to its path segment.
        /// </summary>
        private string BlobTypeToString(BlobType blobType)
        {
            string type = null;
            switch (blobType)
            {
                case BlobType.Regular:
                    type = "blob";
                    break;
                case BlobType.Append:
                    type = "appendBlob";
                    break;
                case BlobType.Private:
                    type = "privateBlob";
                    break;
            }
            return type;
        }
    }
}
