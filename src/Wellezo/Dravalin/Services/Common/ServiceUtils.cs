using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public static class ServiceUtils
    {
        // Maps a reply to a typed result. A service error is looked up in errorMap under
        // "category|message" and becomes genericError when it is not there; a failed request
        // without a service error, or a success the mapper cannot read, becomes parseError.
        public static TResult ExtractResponse<TResult, TError, TJson>(
            this ServiceClientResult<TJson> result,
            Dictionary<string, object> errorMap,
            TError genericError,
            TError parseError,
            Func<TJson, TResult> successMapper,
            Func<ErrorInfo<TError>, TResult> errorMapper)
        {
            if (!result.IsSuccessful)
            {
                ServiceException serviceException = FindServiceException(result.ErrorInfo);
                if (serviceException == null)
                {
                    return errorMapper(new ErrorInfo<TError>(parseError, "Request failed.", result.ErrorInfo, null));
                }

                object mapped;
                string key = serviceException.ErrorCategory + "|" + serviceException.ServiceMessage;
                TError error = errorMap != null && errorMap.TryGetValue(key, out mapped) && mapped is TError ? (TError)mapped : genericError;
                return errorMapper(new ErrorInfo<TError>(error, serviceException.ServiceMessage, result.ErrorInfo, serviceException));
            }

            try
            {
                return successMapper(result.ResponseValue);
            }
            catch (Exception e)
            {
                return errorMapper(new ErrorInfo<TError>(parseError, "Could not read the response.", null, e));
            }
        }

        // Untyped form: any failure is handed to the error mapper as it is.
        public static TResult ExtractResponse<TResult, TJson>(
            this ServiceClientResult<TJson> result,
            Func<TJson, TResult> successMapper,
            Func<ErrorInfo, TResult> errorMapper)
        {
            if (!result.IsSuccessful)
            {
                return errorMapper(result.ErrorInfo);
            }

            try
            {
                return successMapper(result.ResponseValue);
            }
            catch (Exception e)
            {
                return errorMapper(new ErrorInfo(null, "Could not read the response.", null, e));
            }
        }

        // For calls whose outcome nobody waits on: observes a fault so that it is not reported as
        // unobserved, and lets an error result go.
        public static Task IgnoreErrors<T>(this Task<T> task) where T : Result
        {
            return task.Callback(antecedent =>
            {
                if (antecedent.IsFaulted)
                {
                    Exception ignored = antecedent.Exception;
                }
            });
        }

        private static ServiceException FindServiceException(ErrorInfo errorInfo)
        {
            for (ErrorInfo info = errorInfo; info != null; info = info.InnerError)
            {
                ServiceException serviceException = info.Exception as ServiceException;
                if (serviceException != null)
                {
                    return serviceException;
                }
            }
            return null;
        }
    }
}
