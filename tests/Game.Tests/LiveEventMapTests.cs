using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The live events as the started game offers them: the shipped streak event's map reached from
	// the main map and played, its premium offer, and a daily challenge fed by a real round.
	[Collection("Engine")]
	public class LiveEventMapTests
	{
		public LiveEventMapTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "events-tests", Guid.NewGuid().ToString("N"));
			zUserManager.Reset();
			GameConfig.Reset();
		}

		private static void WaitForState(global::Game.eStates eState)
		{
			ObstacleRound.Step(() => global::Game.Get != null && global::Game.Get.gameState == eState && global::Game.Get.queuedState == global::Game.eStates.none, 600);
		}

		private static GameObject TopPopup()
		{
			return UIGlobal.instance.topPopup();
		}

		// The main map's event button opens the streak event's map; its info popup and then its
		// premium offer surface, the offer is left up.
		private static GameEvent EnterStreakMap()
		{
			return EnterStreakMap(new Hashtable());
		}

		private static GameEvent EnterStreakMap(Hashtable oTestKeys)
		{
			LiveEventConfig.StartGame(oTestKeys);
			WaitForState(global::Game.eStates.map);
			GameEvent oStreak = GameEventManager.get.availableEvent;
			Assert.Equal(GameEventData.EventType.Streak, oStreak.m_Data.m_EventType);
			Assert.True(Map.Get.m_pMapHUDComponent.transform.Find("GameEvent").gameObject.activeSelf);

			Assert.True(Player.Host.Execute("click gameevent", TextWriter.Null));
			WaitForState(global::Game.eStates.gameevent);
			ObstacleRound.Step(() => TopPopup() != null, 120);
			Assert.Equal("StreakInfoPopup(Clone)", TopPopup().name);
			Assert.True(Player.Host.Click("cancel"));
			ObstacleRound.Step(() => TopPopup() != null && TopPopup().GetComponent<CustomStreakPremiumPurchasePopup>() != null, 120);
			return oStreak;
		}

		[Fact]
		public void TheStreakEventsMapOpensFromTheMainMapAndItsFirstLevelWonIsRecorded()
		{
			GameEvent oStreak = EnterStreakMap();
			Assert.True(Player.Host.Click("cancel"));
			ObstacleRound.Step(() => TopPopup() == null, 120);

			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Puzzle puzzle = Puzzle.get;
			Assert.Equal("Streak 1", puzzle.puzzleLevelData.puzzleLevel.m_DisplayName);
			Assert.Equal(6, puzzle.rows);
			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[1]);
			puzzle.CheckRoundOver();

			// Back on the event's map, the level holds its stars (the moves left, turned into points,
			// make the third); the next one has none.
			WaitForState(global::Game.eStates.gameevent);
			Assert.Same(oStreak, GameEventManager.get.activeEvent);
			Assert.Equal(3, oStreak.m_Progress.levels[0].stars);
			Assert.Equal(0, oStreak.m_Progress.levels[1].stars);
			Assert.Equal(3, oStreak.m_CustomProgression.levelList.Count);
			Assert.Null(TopPopup());
		}

		// A streak on lives of its own: back on the main map, the player's standard lives are used again.
		[Fact]
		public void TheMainMapGoesBackToStandardLivesAfterAStreakOnItsOwn()
		{
			string sSettings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", GameConfig.SETTINGS_RESOURCE + ".json"));
			Hashtable oStreak = (Hashtable)((Hashtable)ZMiniJSON.Decode(sSettings, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble))["GameEventStreak"];
			((Hashtable)oStreak["Data"])["LifeType"] = "LifeType_StreakEvent";
			EnterStreakMap(new Hashtable { { "GameEventStreak", oStreak } });
			Assert.Equal(ProgressTracking.LifeType.LifeType_StreakEvent, global::Game.Get.progressTracking.life.type);
			Assert.True(Player.Host.Click("cancel"));
			ObstacleRound.Step(() => TopPopup() == null, 120);

			Assert.True(Player.Host.Click("cancel"));
			WaitForState(global::Game.eStates.map);
			Assert.Equal(ProgressTracking.LifeType.LifeType_Standard, global::Game.Get.progressTracking.life.type);
		}

		[Fact]
		public void LosingAStreakLevelStartsTheStreakOver()
		{
			GameEvent oStreak = EnterStreakMap();
			Assert.True(Player.Host.Click("cancel"));
			ObstacleRound.Step(() => TopPopup() == null, 120);
			oStreak.m_Progress.levels[0].Record(1, 1500);

			// Level 2's node is pressed; the player gives the round up.
			UIButtonZ oLevel2 = Array.Find(UnityEngine.Object.FindObjectsOfType<UIButtonZ>(), b => b.m_ClickCommand == "map point" && b.m_IntData == 1);
			oLevel2.gameObject.SendMessage("OnClick");
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Assert.Equal("Streak 2", Puzzle.get.puzzleLevelData.puzzleLevel.m_DisplayName);
			Puzzle.get.QuitRound();

			WaitForState(global::Game.eStates.gameevent);
			ObstacleRound.Step(() => !oStreak.m_Progress.needsReset, 600);
			Assert.Equal(0, oStreak.m_Progress.levels[0].stars);
			Assert.Equal(1, oStreak.m_Progress.failedCount);
		}

		[Fact]
		public void TheStreakPremiumOfferIsRefusedUnpaidAndBoughtOnceTheCoinsAreThere()
		{
			GameEvent oStreak = EnterStreakMap();
			GameStreakPremiumPurchase oPremium = UIGlobal.instance.GetComponentInChildren<GameStreakPremiumPurchase>();

			// No coins: the wallet refuses the spend.
			Assert.True(Player.Host.Click("premium purchase"));
			EngineLoop.Step(120);
			Assert.Empty(oStreak.m_Progress.purchasedContent);
			Assert.True(oPremium.premiumNotPurchased[0].activeSelf);

			// Coins given by the test: the offer, opened again from the event's HUD, is bought.
			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Coins, 100, false, "Test");
			Assert.True(Player.Host.Click("premium purchase popup"));
			Assert.True(Player.Host.Click("premium purchase"));
			ObstacleRound.Step(() => oStreak.m_Progress.purchasedContent.Count > 0, 300);
			Assert.Equal(new[] { "streak_premium" }, oStreak.m_Progress.purchasedContent);
			Assert.True(oPremium.premiumPurchased[0].activeSelf);
			Assert.False(oPremium.premiumNotPurchased[0].activeSelf);
		}

		[Fact]
		public void ADailyChallengeCountsTheGemsARealRoundTakesOnceItIsWon()
		{
			Hashtable oReward = new Hashtable { { "RewardType", "Coins" }, { "RewardQuantity", 10.0 }, { "RewardPercentage", 100.0 } };
			LiveEventConfig.StartGame(new Hashtable
			{
				{ "DailyChallengeEventGems", new Hashtable
					{
						{ "SystemVersion", 1.0 },
						{ "UniqueID", "gems_week" },
						{ "StartDate", LiveEventConfig.Local(TimeSpan.FromHours(-1)) },
						{ "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(6)) },
						{ "Challenges", new ArrayList { new Hashtable { { "StatType", "CollectAnyGem" }, { "RequiredAmount", 500.0 } } } },
						{ "EventCompleteRewardAmount", 1.0 },
						{ "NormalRewards", new ArrayList { oReward } },
						{ "GoldRewards", new ArrayList { oReward } },
					}
				},
			});
			WaitForState(global::Game.eStates.map);
			DailyChallenge oChallenge = DailyChallengeEventManager.instance.m_ActiveEvent.GetCurrentChallenge();

			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			ObstacleRound.Settle();
			Puzzle puzzle = Puzzle.get;
			ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			// The round's gems wait in the challenge's bank until the round is won.
			Assert.Equal(0.0, oChallenge.m_dCurrentAmount);

			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
			puzzle.CheckRoundOver();
			WaitForState(global::Game.eStates.map);

			// Two matches took three gems each at least.
			Assert.True(oChallenge.m_dCurrentAmount >= 6, "counted " + oChallenge.m_dCurrentAmount);
			Assert.True(oChallenge.m_dCurrentAmount < 500);
		}

		// The won round's level reaches the challenge before the round's result banks it.
		[Fact]
		public void ADailyChallengeCountsTheLevelARoundWins()
		{
			Hashtable oReward = new Hashtable { { "RewardType", "Coins" }, { "RewardQuantity", 10.0 }, { "RewardPercentage", 100.0 } };
			LiveEventConfig.StartGame(new Hashtable
			{
				{ "DailyChallengeEventLevels", new Hashtable
					{
						{ "SystemVersion", 1.0 },
						{ "UniqueID", "levels_week" },
						{ "StartDate", LiveEventConfig.Local(TimeSpan.FromHours(-1)) },
						{ "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(6)) },
						{ "Challenges", new ArrayList { new Hashtable { { "StatType", "CompleteLevels" }, { "RequiredAmount", 3.0 } } } },
						{ "EventCompleteRewardAmount", 1.0 },
						{ "NormalRewards", new ArrayList { oReward } },
						{ "GoldRewards", new ArrayList { oReward } },
					}
				},
			});
			WaitForState(global::Game.eStates.map);
			DailyChallenge oChallenge = DailyChallengeEventManager.instance.m_ActiveEvent.GetCurrentChallenge();

			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Puzzle puzzle = Puzzle.get;
			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
			puzzle.CheckRoundOver();
			WaitForState(global::Game.eStates.map);

			Assert.Equal(1.0, oChallenge.m_dCurrentAmount);
		}
	}
}
