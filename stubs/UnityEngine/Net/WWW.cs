// Unity engine stand-in: WWW, which never reaches the network; a request fails at once unless an in-process stand-in server set as handler answers it.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		// A stand-in server: it returns true when it takes the request (then calls Respond, at once or later), false to leave it unanswered.
		public static Func<WWW, bool> handler;

		readonly string m_Url;
		readonly byte[] m_PostData;
		readonly Dictionary<string, string> m_Headers;
		byte[] m_Bytes;
		string m_Error;
		bool m_Done;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_PostData = postData;
			m_Headers = headers ?? new Dictionary<string, string>();
			Func<WWW, bool> h = handler;
			if (h == null || !h(this))
			{
				Respond(null, "no network in this player");
			}
		}

		public string url
		{
			get { return m_Url; }
		}

		// The request's body (null for a GET) and headers, for the handler.
		public byte[] postData
		{
			get { return m_PostData; }
		}

		public Dictionary<string, string> requestHeaders
		{
			get { return m_Headers; }
		}

		// The handler's answer: the body, or an error (null when the request succeeded).
		public void Respond(byte[] body, string error)
		{
			if (m_Done)
			{
				return;
			}
			m_Bytes = body ?? new byte[0];
			m_Error = error;
			m_Done = true;
		}

		public void Respond(string body)
		{
			Respond(Encoding.UTF8.GetBytes(body ?? ""), null);
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		public string error
		{
			get { return m_Error; }
		}

		public byte[] bytes
		{
			get { return m_Bytes ?? new byte[0]; }
		}

		public string text
		{
			get { return m_Done ? Encoding.UTF8.GetString(bytes) : ""; }
		}

		public override bool keepWaiting
		{
			get { return !m_Done; }
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return s == null ? null : System.Net.WebUtility.UrlEncode(s);
		}
	}
}
