using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// This class just encapsulates a "call" to the ZServer.
/// Since we like our single threaded machine, this helps to organize the stuff that needs to be done.
/// </summary>
/// 
public class ZServerOperation
{
	private WWW	m_oWWW;
	/// <summary>
	/// The method for the Http query
	/// </summary>
	public string Method	{ get; set; }
	/// <summary>
	/// The partial ( after the specified Stage and URL) URL for the call
	/// </summary>
	public string PartialUrl { get; set; }
	/// <summary>
	/// The data to be used for the call if the method is a PUT method
	/// </summary>
	public byte[] Data {get;set;}
	/// <summary>
	/// A possible callback once the call has finished.
	/// </summary>
	public Action doneCallBack { get; set; }
	/// <summary>
	/// is this call done?  
	/// </summary>
	public bool IsDone { get; private set; }
	/// <summary>
	/// The error from the call, if any.
	/// </summary>
	public string Error { get; private set; }
	/// <summary>
	/// The data result returned from the ZServer
	/// </summary>
	public string Result { get; private set; }
	
	/// <summary>
	/// Start the actual connection
	/// </summary>
	public void Start()
	{
		// Plain concatenation, so Url, Stage and PartialUrl must carry their own separators.
		string url = RenrobexServer.Url + RenrobexServer.Stage + PartialUrl;
		
		// Data alone picks the request kind. Null gives a GET, otherwise WWW sends the bytes as a
		// POST body.
		if (Data == null)
		{
			m_oWWW = new WWW(url);
		}
		else
		{
			Dictionary<string,string> dict = new Dictionary<string,string>();
			dict.Add("Content-Type", "application/json");
			m_oWWW = new WWW(url, Data, dict);
		}
	}
	
	/// <summary>
	/// Process the call.  Returns if the call is done or not.
	/// </summary>
	/// <returns></returns>
	internal bool Process()
	{
		// Call only after Start, and stop once it returns true. The WWW is disposed and cleared on
		// completion.
		if (m_oWWW.isDone)
		{
			// Exactly one of Error and Result is set when done.
			if (m_oWWW.error == null)
			{
				//if there's no error, the result should not be null
				if (m_oWWW.text == null)
				{
					Error = "No result!";
				}
				else
				{
					Result = m_oWWW.text;
				}
			}
			else
			{
				Error = m_oWWW.error;
			}
			IsDone = true;
			m_oWWW.Dispose();
			m_oWWW = null;
		}
		
		return IsDone;
	}
}
