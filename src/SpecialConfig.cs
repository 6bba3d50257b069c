using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A special (seasonal) configuration sent in the remote config under "SpecialConfig" as JSON:
/// "AssetBundleFetcher" lists the bundles it needs (read by AssetBundleFetcher), "Gems" maps gem
/// asset names to texture paths, "GemSprites" maps gem sprite names to sprite prefabs and
/// "GiftBox" gives the gift box texture path ("@bundle/object" paths name asset bundle objects).
/// Setup reads it once its bundles are in; with no special configuration the shipped art is used.
/// </summary>
public static class SpecialConfig
{
	public const string CONFIG_KEY = "SpecialConfig";

	private static Dictionary<string, string> ms_oGemAssets = new Dictionary<string, string>();
	private static Dictionary<string, string> ms_oGemSprites = new Dictionary<string, string>();
	private static string ms_sGemTexturePath = string.Empty;

	public static string SpecialConfigStr
	{
		get { return Config.getValue(CONFIG_KEY, string.Empty); }
	}

	/// <summary>
	/// The configured gift box texture path, or empty for the default.
	/// </summary>
	public static string GiftBox { get; private set; }

	/// <summary>
	/// The texture path for a gem: the configured one, otherwise the gem texture folder of the
	/// fetcher followed by the name.
	/// </summary>
	public static string GetGemAsset(string sAssetName)
	{
		string sPath;
		if (sAssetName != null && ms_oGemAssets.TryGetValue(sAssetName, out sPath))
		{
			return sPath;
		}
		return ms_sGemTexturePath + sAssetName;
	}

	/// <summary>
	/// The sprite prefab configured for a gem sprite, or null to keep the sprite.
	/// </summary>
	public static string GetGemSprite(string sSpriteName)
	{
		string sPath;
		if (sSpriteName != null && ms_oGemSprites.TryGetValue(sSpriteName, out sPath))
		{
			return sPath;
		}
		return null;
	}

	public static void Setup(AssetBundleFetcher oFetcher)
	{
		if (oFetcher != null && oFetcher.m_GemTexturePath != null)
		{
			ms_sGemTexturePath = oFetcher.m_GemTexturePath;
		}
		Setup();
	}

	public static void Setup()
	{
		ms_oGemAssets.Clear();
		ms_oGemSprites.Clear();
		GiftBox = string.Empty;

		string sConfig = SpecialConfigStr;
		if (!string.IsNullOrEmpty(TestSetup.get.m_SpecialConfiguration))
		{
			sConfig = TestSetup.get.m_SpecialConfiguration;
		}
		if (string.IsNullOrEmpty(sConfig))
		{
			return;
		}

		Hashtable oConfig = ZMiniJSON.Decode(sConfig, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		if (oConfig == null)
		{
			Debug.LogWarning("SpecialConfig: the special configuration is not a JSON object");
			return;
		}

		ReadMap(oConfig["Gems"] as Hashtable, ms_oGemAssets);
		ReadMap(oConfig["GemSprites"] as Hashtable, ms_oGemSprites);
		GiftBox = oConfig["GiftBox"] as string ?? string.Empty;
	}

	private static void ReadMap(Hashtable oTable, Dictionary<string, string> oMap)
	{
		if (oTable == null)
		{
			return;
		}
		foreach (DictionaryEntry oEntry in oTable)
		{
			string sValue = oEntry.Value as string;
			if (!string.IsNullOrEmpty(sValue))
			{
				oMap[(string)oEntry.Key] = sValue;
			}
		}
	}
}
