using Wellezo.Core.Net;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    // The outcome of one request: the parsed reply on success, the error otherwise. Response is
    // the raw reply either way, or null when none came back.
    public class ServiceClientResult<T> : Result
    {
        public ServiceClientResult(T responseValue, IWebResponse response)
        {
            ResponseValue = responseValue;
            Response = response;
        }

        public ServiceClientResult(ErrorInfo errorInfo, IWebResponse response)
            : base(errorInfo)
        {
            Response = response;
        }

        public T ResponseValue { get; private set; }

        public IWebResponse Response { get; private set; }
    }
}
