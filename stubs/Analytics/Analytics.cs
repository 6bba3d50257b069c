// Stands in for the analytics server the game reports to (counts, clicks, FTUE steps, message
// and notification tracking). Each call is recorded in memory, in the order sent, and logged.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Analytics
{
	private static List<Hashtable> ms_oSent = new List<Hashtable>();

	/// <summary>
	/// The player's id at the analytics server, null until the login sets it.
	/// </summary>
	public static string customerID { get; set; }

	/// <summary>
	/// What has been sent so far: each entry has "call" and the call's named fields.
	/// </summary>
	public static List<Hashtable> sent
	{
		get { return ms_oSent; }
	}

	public static void TrackCount(string sCounter, int nValue, string sKingdom, string sPhylum, string sClass = null, string sFamily = null, object oGenus = null, object oMilestone = null)
	{
		Record("TrackCount", "counter", sCounter, "value", nValue, "kingdom", sKingdom, "phylum", sPhylum, "class", sClass, "family", sFamily, "genus", oGenus, "milestone", oMilestone);
	}

	public static void TrackFTUE(string sStep)
	{
		Record("TrackFTUE", "step", sStep);
	}

	public static void Click(string sTarget, string sContext)
	{
		Record("Click", "target", sTarget, "context", sContext);
	}

	public static void TrackMessageClick(string sChannel, string sKind, string sState, string sId, string sLevel, string sExtra, string sSenderZid)
	{
		Record("TrackMessageClick", "channel", sChannel, "kind", sKind, "state", sState, "id", sId, "level", sLevel, "extra", sExtra, "sender", sSenderZid);
	}

	public static void TrackMessage(zUser[] aRecipients, string sChannel, string sState, string sKind, string sDetail)
	{
		List<string> oZids = new List<string>();
		if (aRecipients != null)
		{
			foreach (zUser oUser in aRecipients)
			{
				oZids.Add(dravalinUtils.getZid(oUser, false));
			}
		}
		TrackMessage(oZids, sChannel, sState, sKind, sDetail);
	}

	public static void TrackMessage(List<string> oRecipients, string sChannel, string sState, string sKind, string sDetail)
	{
		string sRecipients = oRecipients != null ? string.Join(",", oRecipients) : string.Empty;
		Record("TrackMessage", "recipients", sRecipients, "channel", sChannel, "state", sState, "kind", sKind, "detail", sDetail);
	}

	public static void TrackMessage(string sChannel, string sState, string sKind)
	{
		Record("TrackMessage", "channel", sChannel, "state", sState, "kind", sKind);
	}

	public static void TrackLocalNotifClick(string sData)
	{
		Record("TrackLocalNotifClick", "data", sData);
	}

	private static void Record(string sCall, params object[] aFields)
	{
		Hashtable oEntry = new Hashtable();
		oEntry["call"] = sCall;
		System.Text.StringBuilder oLog = new System.Text.StringBuilder("Analytics: ").Append(sCall);
		for (int i = 0; i + 1 < aFields.Length; i += 2)
		{
			if (aFields[i + 1] != null)
			{
				oEntry[aFields[i]] = aFields[i + 1];
				oLog.Append(' ').Append(aFields[i]).Append('=').Append(aFields[i + 1]);
			}
		}
		if (customerID != null)
		{
			oEntry["customer"] = customerID;
		}
		ms_oSent.Add(oEntry);
		Debug.Log(oLog.ToString());
	}
}
