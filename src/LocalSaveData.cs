using System;
using System.Globalization;

/// <summary>
/// Values kept on this device across runs (flags, counters, dates, cached config), stored through
/// the PreviewLabs preference file. Writes are held in memory until save().
/// </summary>
public static class LocalSaveData
{
	public static bool hasKey(string key)
	{
		return PreviewLabs.PlayerPrefs.HasKey(key);
	}

	public static void deleteKey(string key)
	{
		PreviewLabs.PlayerPrefs.DeleteKey(key);
	}

	public static bool getBool(string key, bool defaultValue = false)
	{
		return PreviewLabs.PlayerPrefs.GetBool(key, defaultValue);
	}

	public static void setBool(string key, bool value)
	{
		PreviewLabs.PlayerPrefs.SetBool(key, value);
	}

	public static int getInt(string key, int defaultValue)
	{
		return PreviewLabs.PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void setInt(string key, int value)
	{
		PreviewLabs.PlayerPrefs.SetInt(key, value);
	}

	/// <summary>
	/// Adds to the stored int (missing counts as 0) and returns the new value, so addInt(key, 1)
	/// hands out 1, 2, 3... across runs.
	/// </summary>
	public static int addInt(string key, int amount)
	{
		int nValue = getInt(key, 0) + amount;
		setInt(key, nValue);
		return nValue;
	}

	public static string getString(string key, string defaultValue)
	{
		return PreviewLabs.PlayerPrefs.GetString(key, defaultValue);
	}

	public static void setString(string key, string value)
	{
		PreviewLabs.PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// Stores the date as text in the given format (the round-trip format when none is given).
	/// </summary>
	public static void setDate(string key, DateTime value, string format)
	{
		setString(key, value.ToString(string.IsNullOrEmpty(format) ? "o" : format, CultureInfo.InvariantCulture));
	}

	public static DateTime getDate(string key, DateTime defaultValue)
	{
		return getDate(key, null, defaultValue);
	}

	/// <summary>
	/// Reads a date stored by setDate with that format; a date in another form is parsed as well as
	/// it can be, and a missing or unreadable one gives the default.
	/// </summary>
	public static DateTime getDate(string key, string format, DateTime defaultValue)
	{
		string sValue = getString(key, null);
		if (string.IsNullOrEmpty(sValue))
		{
			return defaultValue;
		}

		DateTime oDate;
		if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(sValue, format, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out oDate))
		{
			return oDate;
		}
		if (DateTime.TryParse(sValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out oDate))
		{
			return oDate;
		}
		return defaultValue;
	}

	/// <summary>
	/// Writes the values to the device.
	/// </summary>
	public static void save()
	{
		PreviewLabs.PlayerPrefs.Flush();
	}
}
