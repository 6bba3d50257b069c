using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
    // Sends JSON requests to the company's services. A request is made for the given session, or
    // for the client's own session when none is given; a request with no session at all goes
    // unauthenticated. The task never faults for a service or transport error: the result says so.
    public interface IServiceClient
    {
        ServiceSession Session { get; }

        void SetSession(ServiceSession session);

        Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string resource, WebMethod method, IDictionary<string, object> payload, ServiceSession session = null);
    }
}
