using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Checks shared by the live-ops features (daily challenges, micro events, dynamic messages).
/// </summary>
public static class LiveOpsCommon
{
	/// <summary>
	/// True when the player has completed level nMinLevel (counted from 1), as the dynamic sales
	/// count it; 0 or less lets everyone in.
	/// </summary>
	public static bool IsUserAtMinLevel(int nMinLevel)
	{
		if (nMinLevel <= 0)
		{
			return true;
		}
		return zFriendFlixUser.lastCompletedLevelIndex >= nMinLevel - 1;
	}

	/// <summary>
	/// Reads the date under sKey into oDate, as device local time: the text is taken as written, or,
	/// with bFromUTC, as UTC turned into local time. oDate keeps its value when the key is missing or
	/// the text is not a date. Returns whether it was read.
	/// </summary>
	public static bool GetDateTimeFromJSON(Hashtable oTable, string sKey, ref DateTime oDate, bool bFromUTC)
	{
		if (oTable == null || !oTable.ContainsKey(sKey))
		{
			return false;
		}
		string sDate = oTable[sKey] as string;
		if (string.IsNullOrEmpty(sDate))
		{
			return false;
		}

		DateTime oParsed;
		if (!DateTime.TryParse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out oParsed))
		{
			return false;
		}
		oDate = bFromUTC ? DateTime.SpecifyKind(oParsed, DateTimeKind.Utc).ToLocalTime() : oParsed;
		return true;
	}
}
