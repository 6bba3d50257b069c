using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's client for its Parse back end: the application keys and base URL (set by
/// ZParseSettings), the player's session token once logged in, and the running operations, which
/// the ZProcessor pump finishes so their callbacks run even when nobody polls them.
/// </summary>
public static class ZParse
{
	public static string AppID;
	public static string RestApiKey;
	public static string NewBaseUrl;
	public static bool Logging;

	public static string SessionToken;

	static List<ZParseOperation> ms_Operations = new List<ZParseOperation>();
	static bool ms_bRegistered;

	public static void AddOperation(ZParseOperation oOperation)
	{
		if (!ms_bRegistered)
		{
			ZProcessor.Register(Process);
			ms_bRegistered = true;
		}
		ms_Operations.Add(oOperation);
	}

	static void Process()
	{
		// IsDone finishes an answered operation and runs its callbacks.
		for (int i = ms_Operations.Count - 1; i >= 0; --i)
		{
			if (i < ms_Operations.Count && ms_Operations[i].IsDone)
			{
				ms_Operations.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Records an analytics event for a finished operation, as Parse's custom events: the event name
	/// with string dimensions, the operation's outcome among them.
	/// </summary>
	public static void SendAnalytics(string sEvent, ZParseOperation oOperation, Hashtable oParams)
	{
		Hashtable oDimensions = new Hashtable();
		if (oParams != null)
		{
			foreach (DictionaryEntry e in oParams)
			{
				oDimensions[e.Key.ToString()] = e.Value == null ? string.Empty : e.Value.ToString();
			}
		}
		if (oOperation != null)
		{
			oDimensions["result"] = oOperation.Error == null ? "success" : "error";
		}

		ZParseOperation oEvent = new ZParseOperation();
		oEvent.Method = "POST";
		oEvent.PartialURL = "events/" + sEvent;
		oEvent.AddParam("dimensions", oDimensions);
		AddOperation(oEvent);
		oEvent.Start();
	}
}
