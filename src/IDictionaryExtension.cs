using System;
using System.Collections;
using System.Globalization;

// Typed reads from dictionaries of decoded JSON. A value of another type is converted when it can
// be: JSON numbers (doubles) to int and the other number types, strings to numbers, bools, enums
// and DateTime. A missing key, a null value or one that does not convert gives the default.
public static class IDictionaryExtension
{
	public static TValue ExtractValue<TDict, TValue>(this TDict dict, string key, TValue def) where TDict : IDictionary
	{
		TValue value;
		return TryExtractValue(dict, key, out value) ? value : def;
	}

	public static bool TryExtractValue<TDict, TValue>(this TDict dict, string key, out TValue value) where TDict : IDictionary
	{
		value = default(TValue);
		if (dict == null || key == null || !dict.Contains(key))
		{
			return false;
		}
		return TryConvert(dict[key], out value);
	}

	private static bool TryConvert<TValue>(object raw, out TValue value)
	{
		value = default(TValue);
		if (raw == null)
		{
			return false;
		}
		if (raw is TValue)
		{
			value = (TValue)raw;
			return true;
		}

		Type target = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
		try
		{
			object converted;
			if (target == typeof(DateTime))
			{
				DateTime date;
				string s = raw as string;
				if (s == null || !TryParseDate(s, out date))
				{
					return false;
				}
				converted = date;
			}
			else if (target.IsEnum)
			{
				string s = raw as string;
				converted = s != null ? Enum.Parse(target, s, true) : Enum.ToObject(target, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
			}
			else if (target == typeof(string))
			{
				if (!(raw is IConvertible))
				{
					return false;
				}
				converted = Convert.ToString(raw, CultureInfo.InvariantCulture);
			}
			else if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
			{
				converted = Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
			}
			else
			{
				return false;
			}
			value = (TValue)converted;
			return true;
		}
		catch (Exception e)
		{
			if (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				return false;
			}
			throw;
		}
	}

	// Dates are stored as round-trip ("o") strings or in the invariant or the current culture.
	private static bool TryParseDate(string s, out DateTime date)
	{
		return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date)
			|| DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
	}
}
