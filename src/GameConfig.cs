using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The remote config: a flat table of keys the config server sends, read here from the settings
/// file that stands in for that server (Resources/GameConfig). Values are strings, numbers, bools
/// or JSON objects; GameConfig hands them out as text, Config as typed values. Entries that share a
/// key prefix form a prefix set (for example every "GameEvent..." key is one game event), and
/// "Qualifications" lists the player segments the server assigns, which qualifies() checks.
/// </summary>
public static class GameConfig
{
	public const string SETTINGS_RESOURCE = "GameConfig";
	public const string QUALIFICATIONS_KEY = "Qualifications";

	private static Dictionary<string, object> ms_oValues = null;
	private static HashSet<string> ms_oQualifications = new HashSet<string>();
	private static Dictionary<string, Dictionary<string, string>> ms_oPrefixSets = new Dictionary<string, Dictionary<string, string>>();
	private static List<Action> ms_oAfterLoad = new List<Action>();

	/// <summary>
	/// True once a config has been loaded and read without error.
	/// </summary>
	public static bool isValid
	{
		get { return ms_oValues != null; }
	}

	/// <summary>
	/// Runs the callback once the config has loaded: at once if it already has, otherwise right
	/// after the first load, in the order the callbacks were given.
	/// </summary>
	public static void ExecuteAfterLoad(Action oCallback)
	{
		if (oCallback == null)
		{
			return;
		}

		if (isValid)
		{
			Run(oCallback);
		}
		else
		{
			ms_oAfterLoad.Add(oCallback);
		}
	}

	/// <summary>
	/// Fetches the config from the server stand-in, then runs the waiting ExecuteAfterLoad callbacks
	/// and raises GameConfigUpdatedEvent. Calling it again reloads the config and raises the event
	/// again. Returns false, keeping the previous config, when the settings file is missing or is
	/// not a JSON object.
	/// </summary>
	public static bool Load()
	{
		TextAsset oSettings = Resources.Load<TextAsset>(SETTINGS_RESOURCE);
		if (oSettings == null)
		{
			Debug.LogError("GameConfig: no settings file at Resources/" + SETTINGS_RESOURCE);
			return false;
		}

		Hashtable oTable = ZMiniJSON.Decode(oSettings.text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		if (oTable == null)
		{
			Debug.LogError("GameConfig: the settings file Resources/" + SETTINGS_RESOURCE + " is not a JSON object");
			return false;
		}

		Dictionary<string, object> oValues = new Dictionary<string, object>();
		foreach (DictionaryEntry oEntry in oTable)
		{
			oValues[(string)oEntry.Key] = oEntry.Value;
		}
		ms_oValues = oValues;
		BuildAll();
		Debug.Log("GameConfig: loaded " + oValues.Count + " keys");

		// Callbacks may add more callbacks; those run in the same pass.
		while (ms_oAfterLoad.Count > 0)
		{
			Action oCallback = ms_oAfterLoad[0];
			ms_oAfterLoad.RemoveAt(0);
			Run(oCallback);
		}

		ZEventSystem.Raise(new GameConfigUpdatedEvent());
		return true;
	}

	/// <summary>
	/// Forgets the loaded config and the waiting callbacks, as a fresh start of the program does.
	/// </summary>
	public static void Reset()
	{
		ms_oValues = null;
		ms_oAfterLoad.Clear();
		ms_oQualifications.Clear();
		ms_oPrefixSets.Clear();
	}

	/// <summary>
	/// Rebuilds what is worked out from the loaded values: the player's qualifications and the
	/// prefix sets handed out so far.
	/// </summary>
	public static void BuildAll()
	{
		ms_oQualifications.Clear();
		ms_oPrefixSets.Clear();
		if (ms_oValues == null)
		{
			return;
		}

		object oQualifications;
		if (ms_oValues.TryGetValue(QUALIFICATIONS_KEY, out oQualifications))
		{
			IEnumerable oList = oQualifications as ArrayList;
			if (oList == null && oQualifications is string)
			{
				oList = ((string)oQualifications).Split(',');
			}
			if (oList != null)
			{
				foreach (object oName in oList)
				{
					string sName = (oName as string ?? string.Empty).Trim();
					if (sName.Length > 0)
					{
						ms_oQualifications.Add(sName);
					}
				}
			}
		}
	}

	/// <summary>
	/// Every key that starts with the prefix, without the prefix, with its value as text (JSON for
	/// objects and lists). Empty when nothing matches or no config is loaded.
	/// </summary>
	public static Dictionary<string, string> GetPrefixSet(string sPrefix)
	{
		Dictionary<string, string> oSet;
		if (ms_oPrefixSets.TryGetValue(sPrefix, out oSet))
		{
			return oSet;
		}

		oSet = new Dictionary<string, string>();
		if (ms_oValues != null)
		{
			foreach (KeyValuePair<string, object> kvp in ms_oValues)
			{
				if (kvp.Key.StartsWith(sPrefix, StringComparison.Ordinal))
				{
					oSet[kvp.Key.Substring(sPrefix.Length)] = ToText(kvp.Value);
				}
			}
			ms_oPrefixSets[sPrefix] = oSet;
		}
		return oSet;
	}

	public static bool TryGetString(string sKey, out string sValue)
	{
		object oValue;
		if (TryGetRawValue(sKey, out oValue) && oValue != null)
		{
			sValue = ToText(oValue);
			return true;
		}
		sValue = null;
		return false;
	}

	/// <summary>
	/// Reads a flag: a JSON bool, or the text "true"/"false". False when missing or not a flag.
	/// </summary>
	public static bool TryGetValue(string sKey, out bool bValue)
	{
		bValue = false;
		object oValue;
		if (!TryGetRawValue(sKey, out oValue))
		{
			return false;
		}
		if (oValue is bool)
		{
			bValue = (bool)oValue;
			return true;
		}
		string sValue = oValue as string;
		return sValue != null && bool.TryParse(sValue.Trim(), out bValue);
	}

	/// <summary>
	/// True when the player holds every listed qualification; a null or empty list always
	/// qualifies.
	/// </summary>
	public static bool qualifies(List<string> oQualifications)
	{
		if (oQualifications == null)
		{
			return true;
		}
		foreach (string sQualification in oQualifications)
		{
			if (string.IsNullOrEmpty(sQualification))
			{
				continue;
			}
			if (!ms_oQualifications.Contains(sQualification.Trim()))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The value as the settings file holds it: string, double, bool, Hashtable or ArrayList.
	/// </summary>
	public static bool TryGetRawValue(string sKey, out object oValue)
	{
		oValue = null;
		return ms_oValues != null && sKey != null && ms_oValues.TryGetValue(sKey, out oValue);
	}

	/// <summary>
	/// Text for a config value: strings as they are, numbers in invariant form, bools as
	/// "true"/"false", objects and lists as JSON.
	/// </summary>
	public static string ToText(object oValue)
	{
		if (oValue == null)
		{
			return null;
		}
		if (oValue is string)
		{
			return (string)oValue;
		}
		if (oValue is bool)
		{
			return (bool)oValue ? "true" : "false";
		}
		if (oValue is IConvertible)
		{
			return Convert.ToString(oValue, CultureInfo.InvariantCulture);
		}
		return ZMiniJSON.Encode(oValue);
	}

	private static void Run(Action oCallback)
	{
		try
		{
			oCallback();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}
