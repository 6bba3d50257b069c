/*
 * Checks Localization lookups. A shipped key gives its shipped text, and a missing key gives the
 * key itself. Strings from a dynamic config, once merged, override the shipped ones until the
 * merge is cleared with null. Every test gets its own data folder.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("Engine")]
	public class LocalizationTests
	{
		public LocalizationTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "core2-tests", Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void KeyGivesTheShippedStringAndAMissingKeyGivesItself()
		{
			Assert.Equal("{0} hours", Localization.Get("#Quantity_Hours"));
			Assert.True(Localization.Exists("#Quantity_Hours"));
			Assert.False(Localization.Exists("#No_Such_Key"));
			Assert.Equal("#No_Such_Key", Localization.Get("#No_Such_Key"));
		}

		[Fact]
		public void DynamicStringFromConfigReplacesTheShippedString()
		{
			new GameObject("App").AddComponent<zApplication>();
			DynamicStringSystem oStrings = new GameObject("DynamicStrings").AddComponent<DynamicStringSystem>();
			string sOld = "{\"StringVersionID\": 1, \"Strings\": [{\"StringID\": \"#Retry\", \"NewString\": {\"English\": \"Old text\"}}]}";
			string sNew = "{\"StringVersionID\": 2, \"Strings\": [{\"StringID\": \"#Retry\", \"NewString\": {\"French\": \"Encore ?\", \"English\": \"One more go?\"}}]}";
			try
			{
				oStrings.TryAddString((Hashtable)ZMiniJSON.Decode(sOld, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble));
				// The second payload has StringVersionID 2, and its English text is the one Get
				// returns, so the later version wins. #Quit is in neither payload and keeps its
				// shipped text.
				oStrings.TryAddString((Hashtable)ZMiniJSON.Decode(sNew, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble));
				Localization.MergeDynamicDictionary(oStrings.m_oDynamicStrings);

				Assert.Equal("One more go?", Localization.Get("#Retry"));
				Assert.Equal("Quit Level?", Localization.Get("#Quit"));
			}
			finally
			{
				Localization.MergeDynamicDictionary(null);
			}
			Assert.Equal("Retry Level?", Localization.Get("#Retry"));
		}
	}
}
