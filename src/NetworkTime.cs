using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The server's clock. Until a server answer has told the time, now and localNow are null; from
/// then on they follow the device clock shifted by the difference seen at the last sync.
/// </summary>
public static class NetworkTime
{
	private static TimeSpan? ms_oOffset = null;

	/// <summary>
	/// Server time in UTC, or null before the first sync.
	/// </summary>
	public static DateTime? now
	{
		get
		{
			if (ms_oOffset == null)
			{
				return null;
			}
			return DateTime.UtcNow + ms_oOffset.Value;
		}
	}

	/// <summary>
	/// Server time in the device's time zone, or null before the first sync.
	/// </summary>
	public static DateTime? localNow
	{
		get
		{
			DateTime? oNow = now;
			if (oNow == null)
			{
				return null;
			}
			return oNow.Value.ToLocalTime();
		}
	}

	/// <summary>
	/// Server time in UTC when known, otherwise the device's UTC time.
	/// </summary>
	public static DateTime nowFallbackPV
	{
		get { return now ?? DateTime.UtcNow; }
	}

	/// <summary>
	/// Called with the time a server answer carried; raises NetworkTimeSetEvent.
	/// </summary>
	public static void SetServerTime(DateTime oServerTime)
	{
		ms_oOffset = oServerTime.ToUniversalTime() - DateTime.UtcNow;
		ZEventSystem.Raise(new NetworkTimeSetEvent());
	}

	/// <summary>
	/// Reads a date written by DateTimeToString, or any other common form; the fallback when the
	/// text is empty or unreadable.
	/// </summary>
	public static DateTime ParseDateTime(string sDate, DateTime oFallback)
	{
		if (string.IsNullOrEmpty(sDate))
		{
			return oFallback;
		}
		DateTime oDate;
		if (DateTime.TryParse(sDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out oDate))
		{
			return oDate;
		}
		return oFallback;
	}

	/// <summary>
	/// The round-trip form ("2016-05-01T10:00:00.0000000Z" for a UTC time), which ParseDateTime
	/// reads back exactly.
	/// </summary>
	public static string DateTimeToString(DateTime oDate)
	{
		return oDate.ToString("o", CultureInfo.InvariantCulture);
	}
}
