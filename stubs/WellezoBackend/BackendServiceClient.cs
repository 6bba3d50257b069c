// Stands in for the SDK's service client and the network under it: each request is written out
// as JSON text, handed to the in-process back-end stand-in with the session's token, and its
// reply read back as the client would read an HTTP reply. Nothing leaves the process.
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace WellezoBackend
{
	public class BackendServiceClient : IServiceClient
	{
		class Response : IWebResponse
		{
			readonly BackendResponse m_Reply;

			public Response(BackendResponse reply)
			{
				m_Reply = reply;
			}

			public string Text
			{
				get { return m_Reply.m_Text; }
			}

			public byte[] Bytes
			{
				get { return System.Text.Encoding.UTF8.GetBytes(m_Reply.m_Text); }
			}

			public int Status
			{
				get { return m_Reply.m_Status; }
			}

			public Dictionary<string, string> Headers
			{
				get { return new Dictionary<string, string> { { "Content-Type", "application/json" } }; }
			}

			public string GetHeader(string headerName)
			{
				string value;
				return Headers.TryGetValue(headerName, out value) ? value : null;
			}
		}

		readonly BackendServer m_Server;

		public BackendServiceClient(BackendServer server)
		{
			m_Server = server;
		}

		public ServiceSession Session { get; private set; }

		public void SetSession(ServiceSession session)
		{
			Session = session;
		}

		public Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string resource, WebMethod method, IDictionary<string, object> payload, ServiceSession session = null)
		{
			ServiceSession sender = session ?? Session;
			string body = payload != null ? Json.Serialize(payload) : null;
			BackendResponse reply = m_Server.Handle(method.ToString(), resource, body, sender != null ? sender.Token : null);
			Response response = new Response(reply);
			Dictionary<string, object> json = Json.Deserialize(reply.m_Text) as Dictionary<string, object>;

			ServiceClientResult<Dictionary<string, object>> result;
			if (reply.m_Status >= 200 && reply.m_Status < 300 && json != null)
			{
				result = new ServiceClientResult<Dictionary<string, object>>(json, response);
			}
			else
			{
				Dictionary<string, object> error = json != null ? json.GetDictionary("error", null) : null;
				ServiceException exception = error != null ? new ServiceException(error.GetString("category"), error.GetString("message")) : null;
				result = new ServiceClientResult<Dictionary<string, object>>(
					new ErrorInfo(WebError.Status, "Request to " + resource + " failed with status " + reply.m_Status + ".", null, exception), response);
			}
			return Task.FromResult(result);
		}
	}
}
