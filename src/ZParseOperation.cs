using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// One REST call to the Parse back end. GET and DELETE send their parameters in the query string,
/// other methods as a JSON body. When the answer arrives, Error holds the back end's message (or the
/// transport error) or Result the reply's text, and Callbacks run once.
/// </summary>
public class ZParseOperation
{
	public delegate void Callback(ZParseOperation oOperation);

	public Callback Callbacks;

	Hashtable m_Params = new Hashtable();
	WWW m_WWW;
	float m_fStartTime;
	bool m_bDone;

	public ZParseOperation()
	{
		Method = "GET";
	}

	public float Timeout { get; set; }
	public string Method { get; set; }
	public string PartialURL { get; set; }
	public string Error { get; private set; }
	public string Result { get; private set; }

	public Hashtable ResultTable
	{
		get { return Result == null ? null : ZMiniJSON.Decode(Result, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable; }
	}

	public bool IsDone
	{
		get
		{
			Process();
			return m_bDone;
		}
	}

	public void AddParam(string sKey, object oValue)
	{
		m_Params[sKey] = oValue;
	}

	public void Start()
	{
		Dictionary<string, string> oHeaders = new Dictionary<string, string>();
		oHeaders["X-Parse-Application-Id"] = ZParse.AppID ?? string.Empty;
		oHeaders["X-Parse-REST-API-Key"] = ZParse.RestApiKey ?? string.Empty;
		if (!string.IsNullOrEmpty(ZParse.SessionToken))
		{
			oHeaders["X-Parse-Session-Token"] = ZParse.SessionToken;
		}

		string sUrl = (ZParse.NewBaseUrl ?? string.Empty) + PartialURL;
		byte[] oBody = null;
		if (Method == "GET" || Method == "DELETE")
		{
			StringBuilder oQuery = new StringBuilder();
			foreach (DictionaryEntry e in m_Params)
			{
				oQuery.Append(oQuery.Length == 0 ? "?" : "&");
				oQuery.Append(WWW.EscapeURL(e.Key.ToString())).Append('=').Append(WWW.EscapeURL(Convert.ToString(e.Value, CultureInfo.InvariantCulture)));
			}
			sUrl += oQuery.ToString();
		}
		else
		{
			oHeaders["Content-Type"] = "application/json";
			oBody = Encoding.UTF8.GetBytes(ZMiniJSON.Encode(m_Params, false));
		}
		oHeaders["X-HTTP-Method"] = Method;

		if (ZParse.Logging)
		{
			Debug.Log("Parse " + Method + " " + PartialURL);
		}
		m_fStartTime = Time.realtimeSinceStartup;
		m_WWW = new WWW(sUrl, oBody, oHeaders);
	}

	void Process()
	{
		if (m_bDone || m_WWW == null)
		{
			return;
		}
		if (!m_WWW.isDone)
		{
			if (Timeout > 0f && Time.realtimeSinceStartup - m_fStartTime > Timeout)
			{
				Finish(null, "timeout");
			}
			return;
		}
		if (m_WWW.error == null)
		{
			Finish(m_WWW.text, null);
		}
		else
		{
			// Parse answers a failed call with {"code":…, "error":…}; that message is the error.
			Hashtable oReply = ZMiniJSON.Decode(m_WWW.text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
			string sError = oReply != null ? oReply["error"] as string : null;
			Finish(null, sError ?? m_WWW.error);
		}
	}

	void Finish(string sResult, string sError)
	{
		m_bDone = true;
		Result = sResult;
		Error = sError;
		m_WWW = null;
		if (ZParse.Logging && sError != null)
		{
			Debug.Log("Parse " + Method + " " + PartialURL + " failed: " + sError);
		}
		if (Callbacks != null)
		{
			Callbacks(this);
		}
	}
}
