using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Typed reads of the remote config that GameConfig loads: each key gives its value as the type
/// asked for, or the default when the key is missing, the config is not loaded yet or the value
/// does not convert.
/// </summary>
public static class Config
{
	public static bool isLoaded
	{
		get { return GameConfig.isValid; }
	}

	public static string getValue(string key, string defaultValue)
	{
		return getValue<string>(key, defaultValue);
	}

	public static T getValue<T>(string key, T defaultValue)
	{
		object oValue;
		if (!GameConfig.TryGetRawValue(key, out oValue) || oValue == null)
		{
			return defaultValue;
		}

		try
		{
			return (T)ConvertValue(oValue, typeof(T));
		}
		catch (Exception)
		{
			Debug.LogWarning("Config: \"" + key + "\" does not read as " + typeof(T).Name + "; using the default");
			return defaultValue;
		}
	}

	private static object ConvertValue(object oValue, Type oType)
	{
		if (oType == typeof(string))
		{
			return GameConfig.ToText(oValue);
		}
		if (oType.IsInstanceOfType(oValue))
		{
			return oValue;
		}
		string sValue = oValue as string;
		if (oType == typeof(bool))
		{
			if (sValue != null)
			{
				return bool.Parse(sValue.Trim());
			}
			return Convert.ToDouble(oValue, CultureInfo.InvariantCulture) != 0.0;
		}
		if (oType.IsEnum && sValue != null)
		{
			return Enum.Parse(oType, sValue.Trim(), true);
		}
		if (oType == typeof(int) || oType == typeof(long))
		{
			// Whole numbers only: 2.5 is not an int setting.
			double dValue = Convert.ToDouble(oValue, CultureInfo.InvariantCulture);
			if (dValue != Math.Floor(dValue))
			{
				throw new FormatException();
			}
			return Convert.ChangeType(dValue, oType, CultureInfo.InvariantCulture);
		}
		return Convert.ChangeType(oValue, oType, CultureInfo.InvariantCulture);
	}
}
