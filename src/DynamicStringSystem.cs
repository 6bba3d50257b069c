using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds versioned replacement strings from config keys with the "DynamicString" prefix and merges
/// them into localization.
/// </summary>
public class DynamicStringSystem : MonoBehaviour
{
	public class DynamicStringReplacement
	{
		public string StringText;
		public double Version;

		public DynamicStringReplacement(string sStringText, double nVersion)
		{
			StringText = sStringText;
			Version    = nVersion;
		}
	}

  //STATIC
    public static DynamicStringSystem instance { get; private set; }

    private const string DEFAULT_LANGUAGE = "English";

  //INSTANCE
    public Dictionary<string, DynamicStringReplacement> m_oDynamicStrings = new Dictionary<string, DynamicStringReplacement>();
    ZEventBank m_EventBank;

    //-----------------------------------------------------------------
    void Awake()
    {
        instance = this;

        GameConfig.ExecuteAfterLoad(OnGameConfigLoaded);
    }

    //-----------------------------------------------------------------
    void OnEnable()
    {
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdateEvent)
        );
    }
    //-----------------------------------------------------------------
    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }
    //-----------------------------------------------------------------
    void OnGameConfigLoaded()
    {
        BuildStrings();
    }
    //-----------------------------------------------------------------
    private void OnGameConfigUpdateEvent(GameConfigUpdatedEvent e)
    {
        BuildStrings();
    }
    //-----------------------------------------------------------------
    void BuildStrings()
    {
        // Rebuilt from scratch on each config update, so strings removed from config disappear.
        m_oDynamicStrings.Clear();
        foreach (KeyValuePair<string, string> kvp in GameConfig.GetPrefixSet("DynamicString"))
        {
            Hashtable oDict = ZMiniJSON.Decode(kvp.Value, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
            if (oDict != null)
            {
                TryAddString(oDict);
            }
        }

        // allow localization to override dynamically cached strings
        Localization.MergeDynamicDictionary(m_oDynamicStrings);
    }

    //---------------------------------------------------------------------
    // parses the incoming hashtable and retrieves the string information from that
    public void TryAddString(Hashtable oStringInfo)
    {
        // Entries without a version count as 0.0, so they never replace an existing string.
        double nVersionID = oStringInfo.ExtractValue("StringVersionID", 0.0d);

        // continue to parse the individual strings
        ArrayList oStringData = null;
        if (oStringInfo.ContainsKey("Strings"))
        {
            oStringData = oStringInfo["Strings"] as ArrayList;
        }

        if (oStringData != null)
        {
            // Casting foreach throws if an element is not a Hashtable.
            foreach (Hashtable oDict in oStringData)
            {
                UpdateStringReplacementData(oDict, nVersionID);
            }
        }
    }

    //---------------------------------------------------------------------
    // retrieves the current language key for the application
    static string GetLanguageKey()
    {
        string sLanguageKey = null;
        // Uses "en" when no language code is set yet, so building need not wait for one.
        zApplication.instance.languages.TryGetValue(zApplication.instance.languageCode != null ? zApplication.instance.languageCode : "en", out sLanguageKey);
        return sLanguageKey;
    }

    //-----------------------------------------------------------------
    // attempts to exact the key for the language, if it does not exist, defaults to english
    static bool TryExtractText(Hashtable oHashtable, string sTextKey, out string sText)
    {
        sText = null;
        Hashtable oTargetTextTable = null;
        if (!oHashtable.TryExtractValue(sTextKey, out oTargetTextTable))
        {
            return false;
        }

        string sLanguageKey = GetLanguageKey();
        if (!oTargetTextTable.TryExtractValue(sLanguageKey, out sText))
        {
            // if we didn't find the text for the language check our default
            if (sLanguageKey == DEFAULT_LANGUAGE) // break early to cut back on checks
            {
                return false;
            }

            return oTargetTextTable.TryExtractValue(DEFAULT_LANGUAGE, out sText);
        }

        return true;
    }
            
    //---------------------------------------------------------------------
    // updates the string replacement data
    void UpdateStringReplacementData(Hashtable oDict, double nStringVersionID)
    {
        string sStringID = oDict.ExtractValue("StringID", string.Empty);

        // get the correct string based on language
        string newString = string.Empty;
        // Failed lookup leaves null, which is still stored under the id.
        TryExtractText(oDict, "NewString", out newString);

        // if the string ID doesn't exist, create it
        if (!m_oDynamicStrings.ContainsKey(sStringID))
        {
            DynamicStringReplacement myString = new DynamicStringReplacement(newString, nStringVersionID);
            m_oDynamicStrings.Add(sStringID, myString);
        }
        else
        {
            // we already know about the id, is this one a newer version?
            DynamicStringReplacement myString = m_oDynamicStrings.ExtractValue(sStringID, new DynamicStringReplacement(string.Empty, 0.0d));
            // Only a strictly higher version replaces; equal versions keep the first one seen.
            if (nStringVersionID > myString.Version)
            {
                myString.StringText = newString;
                myString.Version    = nStringVersionID;
            }
        }
    }

    //---------------------------------------------------------------------
    public bool BuildStringsFromFile(string path)
    {
        // generating a TextAsset seems to cache the text file the first time it's called
        TextAsset textAsset = Prefabber.LoadTextFile(path);
        if (textAsset == null)
        {
            return false;
        }

        // attempt to read the string data from the file
        string strJSON = textAsset.text;
        // Direct cast throws when the JSON top level is not an object, rather than returning
        // false.
        Hashtable dict = (Hashtable)ZMiniJSON.Decode(strJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
        if (dict == null)
        {
            return false;
        }

        TryAddString(dict);

        // overwite with main bundle localization just to be sure
        Localization.MergeDynamicDictionary(m_oDynamicStrings);
        return true;
	}
}
