using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GameTests
{
	// The live-event tests' remote config: the shipped settings file with the test's own keys added,
	// as the config server would send them. The file is put back as shipped once GameConfig has
	// read it, so the shipped config is what every other test sees.
	internal static class LiveEventConfig
	{
		public static void Load(Hashtable oTestKeys)
		{
			Run(oTestKeys, () => GameConfig.Load());
		}

		// The game started by the host, as the player starts it, with these keys in its settings
		// file: the file is as shipped again once the game has read it.
		public static void StartGame(Hashtable oTestKeys)
		{
			string sFolder = Path.Combine(Path.GetTempPath(), "events-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sFolder);
			Run(oTestKeys, () =>
			{
				UserWorld.StartPastTheIntro(sFolder);
				EngineLoop.Step(5);
			});
		}

		private static void Run(Hashtable oTestKeys, Action oReadConfig)
		{
			string sPath = Path.Combine(AppContext.BaseDirectory, "Resources", GameConfig.SETTINGS_RESOURCE + ".json");
			string sShipped = File.ReadAllText(sPath);
			Hashtable oSettings = (Hashtable)ZMiniJSON.Decode(sShipped, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
			foreach (DictionaryEntry oEntry in oTestKeys)
			{
				// A key given as null is taken out of the shipped settings.
				if (oEntry.Value == null)
				{
					oSettings.Remove(oEntry.Key);
				}
				else
				{
					oSettings[oEntry.Key] = oEntry.Value;
				}
			}

			try
			{
				File.WriteAllText(sPath, ZMiniJSON.Encode(oSettings));
				ForgetCachedSettings();
				oReadConfig();
			}
			finally
			{
				File.WriteAllText(sPath, sShipped);
				ForgetCachedSettings();
			}
		}

		// The test's keys with the shipped game events taken out, for tests that set up their own.
		public static Hashtable WithoutShippedEvents(Hashtable oTestKeys)
		{
			string sShipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", GameConfig.SETTINGS_RESOURCE + ".json"));
			foreach (DictionaryEntry oEntry in (Hashtable)ZMiniJSON.Decode(sShipped, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble))
			{
				if (((string)oEntry.Key).StartsWith("GameEvent", StringComparison.Ordinal) && !oTestKeys.ContainsKey(oEntry.Key))
				{
					oTestKeys[oEntry.Key] = null;
				}
			}
			return oTestKeys;
		}

		// Dates as the live-ops config writes them: device local time, or UTC for the sales.
		public static string Local(TimeSpan oFromNow)
		{
			return DateTime.Now.Add(oFromNow).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static string Utc(TimeSpan oFromNow)
		{
			return DateTime.UtcNow.Add(oFromNow).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		private static void ForgetCachedSettings()
		{
			TextAsset oSettings = Resources.Load<TextAsset>(GameConfig.SETTINGS_RESOURCE);
			if (oSettings != null)
			{
				Resources.UnloadAsset(oSettings);
			}
		}
	}
}
