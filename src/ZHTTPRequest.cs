using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// HTTP requests to the game's own servers, over the engine's WWW.
/// </summary>
public class ZHTTPRequest
{
	public class ZRequest
	{
		public string Method = "GET";
		public string Url;
		public float Timeout = 30f;

		private Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		private byte[] m_Data;
		private WWW m_WWW;
		private float m_fSentTime;
		private bool m_bDone;

		public int StatusCode { get; private set; }
		public string Error { get; private set; }
		public string Result { get; private set; }

		public void AddHeader(string sName, string sValue)
		{
			m_Headers[sName] = sValue;
		}

		public void SetData(byte[] aData)
		{
			m_Data = aData;
		}

		/// <summary>
		/// WWW posts when it is given a body, so a POST always sends one (empty if none was set).
		/// </summary>
		public void Send()
		{
			byte[] aBody = m_Data;
			if (aBody == null && Method == "POST")
			{
				aBody = new byte[0];
			}
			m_fSentTime = Time.realtimeSinceStartup;
			m_WWW = new WWW(Url, aBody, new Dictionary<string, string>(m_Headers));
		}

		public bool IsDone
		{
			get
			{
				if (!m_bDone && m_WWW != null)
				{
					if (m_WWW.isDone)
					{
						Finish(m_WWW.error, m_WWW.text);
					}
					else if (Timeout > 0f && Time.realtimeSinceStartup - m_fSentTime > Timeout)
					{
						Finish("timed out", null);
					}
				}
				return m_bDone;
			}
		}

		/// <summary>
		/// WWW gives an HTTP failure as its error text ("404 Not Found"); the status is read from it.
		/// </summary>
		private void Finish(string sError, string sResult)
		{
			m_bDone = true;
			Error = string.IsNullOrEmpty(sError) ? null : sError;
			Result = Error == null ? sResult : null;
			if (Error == null)
			{
				StatusCode = 200;
			}
			else
			{
				int nStatus;
				string[] aParts = Error.Split(' ');
				StatusCode = int.TryParse(aParts[0], out nStatus) ? nStatus : 0;
			}
		}
	}
}
