using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI's localization, extended by the project with dynamic strings. The shipped strings come from
/// Resources/Localization, a JSON object holding one table of key to text per language name
/// ("English", ...). The language is the one zApplication names for its language code, English
/// when it has none; a key missing in that language falls back to English. Dynamic strings sent in
/// the remote config (see DynamicStringSystem) take the place of the shipped text for their keys.
/// </summary>
public static class Localization
{
	public const string RESOURCE = "Localization";
	public const string DEFAULT_LANGUAGE = "English";

	private static Dictionary<string, Dictionary<string, string>> ms_oLanguages = null;
	private static Dictionary<string, string> ms_oDynamicStrings = new Dictionary<string, string>();

	private static string language
	{
		get
		{
			zApplication oApp = zApplication.instance;
			string sLanguage = null;
			if (oApp != null && oApp.languageCode != null && oApp.languages != null)
			{
				oApp.languages.TryGetValue(oApp.languageCode, out sLanguage);
			}
			return sLanguage ?? DEFAULT_LANGUAGE;
		}
	}

	/// <summary>
	/// The text for the key in the current language; the key itself when there is none, so a
	/// missing string shows up as its key.
	/// </summary>
	public static string Get(string key)
	{
		string sText;
		if (TryGet(key, out sText))
		{
			return sText;
		}
		if (!string.IsNullOrEmpty(key))
		{
			Debug.LogWarning("Localization key not found: '" + key + "'");
		}
		return key;
	}

	public static bool Exists(string key)
	{
		string sText;
		return TryGet(key, out sText);
	}

	/// <summary>
	/// Replaces the dynamic strings with the given set: each key with a text takes the place of
	/// the shipped text, and keys left out of the set show their shipped text again.
	/// </summary>
	public static void MergeDynamicDictionary(Dictionary<string, DynamicStringSystem.DynamicStringReplacement> oDynamicStrings)
	{
		ms_oDynamicStrings = new Dictionary<string, string>();
		if (oDynamicStrings == null)
		{
			return;
		}
		foreach (KeyValuePair<string, DynamicStringSystem.DynamicStringReplacement> kvp in oDynamicStrings)
		{
			// An entry whose text was not found for any language keeps the shipped text.
			if (kvp.Value != null && kvp.Value.StringText != null && !string.IsNullOrEmpty(kvp.Key))
			{
				ms_oDynamicStrings[kvp.Key] = kvp.Value.StringText;
			}
		}
	}

	private static bool TryGet(string key, out string sText)
	{
		sText = null;
		if (string.IsNullOrEmpty(key))
		{
			return false;
		}
		if (ms_oDynamicStrings.TryGetValue(key, out sText))
		{
			return true;
		}

		LoadStrings();
		Dictionary<string, string> oTable;
		if (ms_oLanguages.TryGetValue(language, out oTable) && oTable.TryGetValue(key, out sText))
		{
			return true;
		}
		return ms_oLanguages.TryGetValue(DEFAULT_LANGUAGE, out oTable) && oTable.TryGetValue(key, out sText);
	}

	private static void LoadStrings()
	{
		if (ms_oLanguages != null)
		{
			return;
		}

		ms_oLanguages = new Dictionary<string, Dictionary<string, string>>();
		TextAsset oFile = Resources.Load<TextAsset>(RESOURCE);
		Hashtable oFileTable = oFile != null ? ZMiniJSON.Decode(oFile.text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable : null;
		if (oFileTable == null)
		{
			Debug.LogError("Localization: no strings file at Resources/" + RESOURCE);
			return;
		}

		foreach (DictionaryEntry oLanguage in oFileTable)
		{
			Hashtable oStrings = oLanguage.Value as Hashtable;
			if (oStrings == null)
			{
				continue;
			}
			Dictionary<string, string> oTable = new Dictionary<string, string>();
			foreach (DictionaryEntry oString in oStrings)
			{
				string sText = oString.Value as string;
				if (sText != null)
				{
					oTable[(string)oString.Key] = sText;
				}
			}
			ms_oLanguages[(string)oLanguage.Key] = oTable;
		}
	}
}
