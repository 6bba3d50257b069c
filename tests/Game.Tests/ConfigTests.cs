using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("Engine")]
	public class ConfigTests
	{
		public ConfigTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "core2-tests", Guid.NewGuid().ToString("N"));
			GameConfig.Reset();
		}

		[Fact]
		public void ConfigReadsTypedValuesFromTheSettingsFile()
		{
			// Before the load every key reads as its default.
			Assert.Equal(0, Config.getValue("DynamicSalesRequiredLevel", 0));
			Assert.False(Config.isLoaded);

			Assert.True(GameConfig.Load());

			Assert.True(Config.isLoaded);
			Assert.Equal(0, Config.getValue("DynamicSalesRequiredLevel", 13));
			Assert.Equal(48, Config.getValue<int>("InGameSurveyMaxFrequencyHours", 0));
			Assert.False(Config.getValue<bool>("EnableNanigansClient", true));
			Assert.Equal("cutscene", Config.getValue("CutsceneAssetBundle", "none"));
			Assert.Equal("fallback", Config.getValue("NoSuchKey", "fallback"));
			bool bAllowQuest;
			Assert.True(GameConfig.TryGetValue("GateAllowQuest", out bAllowQuest));
			Assert.True(bAllowQuest);
		}

		[Fact]
		public void PrefixSetHoldsEveryKeyWithThePrefixAsText()
		{
			GameConfig.Load();

			Dictionary<string, string> oSet = GameConfig.GetPrefixSet("PuzzleSharing");

			Assert.Equal(new[] { "MaxLives", "MinFails", "NewFlow", "SuccessThroughMessages", "WaitHours" }, new SortedSet<string>(oSet.Keys));
			Assert.Equal("-1", oSet["MaxLives"]);
			Assert.Equal("false", oSet["NewFlow"]);
			Assert.Equal(new[] { "Collection", "Streak" }, new SortedSet<string>(GameConfig.GetPrefixSet("GameEvent").Keys));
		}

		[Fact]
		public void QualifiesOnlyForTheQualificationsTheSettingsFileGives()
		{
			GameConfig.Load();

			Assert.True(GameConfig.qualifies(new List<string> { "default" }));
			Assert.False(GameConfig.qualifies(new List<string> { "default", "payer" }));
			Assert.True(GameConfig.qualifies(new List<string>()));
		}

		[Fact]
		public void AfterLoadCallbacksWaitForTheLoadThenTheUpdateEventFollows()
		{
			List<string> oOrder = new List<string>();
			ZEventSystem.EventDelegate<GameConfigUpdatedEvent> oListener = e => oOrder.Add("updated");
			ZEventSystem.AddListener(oListener);
			try
			{
				GameConfig.ExecuteAfterLoad(() => oOrder.Add("first " + Config.isLoaded));
				GameConfig.ExecuteAfterLoad(() => oOrder.Add("second"));
				Assert.Empty(oOrder);

				GameConfig.Load();
				GameConfig.ExecuteAfterLoad(() => oOrder.Add("late"));

				Assert.Equal(new[] { "first True", "second", "updated", "late" }, oOrder);
			}
			finally
			{
				ZEventSystem.RemoveListener(oListener);
			}
		}

		// From the game's start the bundles the config names come from the CDN stand-in (a folder of
		// Resources/AssetBundles each) and load; the game then asks whether one is fetched by the
		// paths of its objects ("bundle/object" in BoardEntryLookup, "@bundle/object" in BodyPool).
		// A bundle holding no resource to import (postgameanims and the like) ends CDNResUpdater's
		// scan too: once it is over, a bundle let go stays unloaded.
		[Fact]
		public void TheConfigsBundlesAreFetchedAtTheStartAndKnownByTheirObjectsPaths()
		{
			zUserManager.Reset();
			Player.Host.Start(Application.persistentDataPath);
			EngineLoop.Step(60);

			foreach (string sKey in new[] { "CharactersAssetBundle", "PostGameAnimsAssetBundle", "LoadingHintResAssetBundle", "BoardEntryAssetBundle", "StandaloneShareResBundle", "CutsceneAssetBundle", "UIOverridesBundle" })
			{
				Assert.True(ZAssetBundleSystem.IsLoaded(Config.getValue(sKey, string.Empty)), sKey);
			}
			Assert.False(ZAssetBundleSystem.HasError);
			Assert.True(ZAssetBundleSystem.IsFetched("boardentries/BoardEntryLookup"));
			Assert.True(ZAssetBundleSystem.IsFetched("@characters/CharacterRes"));

			ZAssetBundleSystem.SetLoad("postgameanims", false);
			EngineLoop.Step(2);
			Assert.False(ZAssetBundleSystem.IsLoaded("postgameanims"));
		}
	}
}
