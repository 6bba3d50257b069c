// Stands in for the Splunk log server that the game server client reports its calls to. Each event
// and error is recorded in memory, in the order sent, and logged.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ZSplunk
{
	private static List<Hashtable> ms_oSent = new List<Hashtable>();

	/// <summary>
	/// What has been sent so far: each entry has "kind" (event or error), its name fields and the
	/// data sent with it.
	/// </summary>
	public static List<Hashtable> sent
	{
		get { return ms_oSent; }
	}

	public static void Event(string sSource, string sName, Hashtable oData)
	{
		Hashtable oEntry = new Hashtable();
		oEntry["kind"] = "event";
		oEntry["source"] = sSource;
		oEntry["name"] = sName;
		oEntry["data"] = oData != null ? new Hashtable(oData) : new Hashtable();
		ms_oSent.Add(oEntry);
		Debug.Log("ZSplunk event " + sSource + "/" + sName + Describe(oData));
	}

	public static void Error(string sMessage, Hashtable oData)
	{
		Hashtable oEntry = new Hashtable();
		oEntry["kind"] = "error";
		oEntry["message"] = sMessage;
		oEntry["data"] = oData != null ? new Hashtable(oData) : new Hashtable();
		ms_oSent.Add(oEntry);
		Debug.Log("ZSplunk error " + sMessage + Describe(oData));
	}

	private static string Describe(Hashtable oData)
	{
		if (oData == null)
		{
			return string.Empty;
		}
		System.Text.StringBuilder oText = new System.Text.StringBuilder();
		foreach (DictionaryEntry oEntry in oData)
		{
			oText.Append(' ').Append(oEntry.Key).Append('=').Append(oEntry.Value);
		}
		return oText.ToString();
	}
}
