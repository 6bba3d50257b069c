using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The live events as the started game offers them: the shipped streak event's map reached from
	// the main map and played, its premium offer; the daily challenge, sale, message and hearts popup of the map.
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

			// The streak starts over: a tap on its first node plays its first level again.
			EngineLoop.Step(300);
			GameFlowTests.Tap(Array.Find(UnityEngine.Object.FindObjectsOfType<UIButtonZ>(), b => b.m_ClickCommand == "map point" && b.m_IntData == 0).gameObject);
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Assert.Equal("Streak 1", Puzzle.get.puzzleLevelData.puzzleLevel.m_DisplayName);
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

		// The shipped daily challenge (two levels to win): its launch popup once and its button on the map;
		// each won round counts on the round's HUD and in the challenge; its reward is collected from its popup.
		[Fact]
		public void TheDailyChallengeOnTheMapCountsTheLevelsWonAndItsRewardIsCollectedFromItsPopup()
		{
			LiveEventConfig.StartGame(new Hashtable());
			WaitForState(global::Game.eStates.map);
			Assert.Equal("DailyChallengeLaunchPopup", TopPopup().name);
			Assert.True(Player.Host.Click("cancel"));
			DailyChallenge oChallenge = DailyChallengeEventManager.instance.m_ActiveEvent.GetCurrentChallenge();

			for (int i = 1; i <= 2; ++i)
			{
				Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
				ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
				Puzzle puzzle = Puzzle.get;
				// Once level 1 is won, the shipped micro event gives a round more moves than its level has.
				Assert.Equal(i == 2, puzzle.movesEvent.movesLeft > puzzle.puzzleLevelData.puzzleLevel.m_Moves);
				puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
				puzzle.CheckRoundOver();
				Assert.Equal("1", UIGameHUD.get.m_DailyChallengeCountLabel.text);
				WaitForState(global::Game.eStates.map);
				Assert.Equal(i, oChallenge.m_dCurrentAmount);
			}
			// The moves left make two stars: the map's chest for them offers its gift first.
			Assert.True(Player.Host.Click("gift_collect"));
			Assert.True(Player.Host.Click("gift_close"));
			EngineLoop.Step(40);
			Assert.Null(TopPopup());
			int nHammers = LiveEventTests.Hammers();

			Assert.True(Player.Host.Click("dailychallenge"));
			Assert.NotNull(TopPopup().GetComponent<UIDailyChallengeEventMapInfoPopup>());
			Assert.True(Player.Host.Click("dailychallenge collect"));
			EngineLoop.Step(2);
			Assert.True(Player.Host.Click("gift_collect"));
			Assert.True(Player.Host.Click("gift_close"));
			EngineLoop.Step(40);
			Assert.Equal(nHammers + 3, LiveEventTests.Hammers());
			Assert.Null(DailyChallengeEventManager.instance.m_ActiveEvent);
			Assert.Null(Map.Get.m_pMapHUDComponent.GetComponentInChildren<UIDailyChallengeEventMapButton>());
		}

		[Fact]
		public void TheMessagesButtonOnTheMapOpensItsPopup()
		{
			LiveEventConfig.StartGame(new Hashtable());
			WaitForState(global::Game.eStates.map);

			Assert.True(Player.Host.Click("cancel"));
			Assert.True(Player.Host.Click("dynamic message"));
			Assert.Equal("welcome", TopPopup().GetComponent<UIDynamicMessagePopup>().message.UniqueID);
			Assert.True(Player.Host.Click("close"));
			EngineLoop.Step(2);
			Assert.Null(TopPopup());
		}

		// The shipped sale's button opens its popup; its product's buy goes to the store, which answers
		// unpaid: the sale stays on offer and its popup up.
		[Fact]
		public void TheSalesButtonOnTheMapOpensItsPopupWhoseBuyIsRefusedUnpaid()
		{
			LiveEventConfig.StartGame(new Hashtable());
			WaitForState(global::Game.eStates.map);
			DynamicSaleSystem.Sale oSale = DynamicSaleSystem.instance.GetCurrentAvailableSale();

			Assert.True(Player.Host.Click("dynamic sale"));
			GameObject oPopup = TopPopup();
			Assert.Equal(oSale.Products[0], oPopup.GetComponentInChildren<UIDynamicSaleItemSlot>().m_IAPProduct.m_Identifier);
			Assert.True(Player.Host.Click("buy_sale_item"));
			EngineLoop.Step(120);
			Assert.Same(oSale, DynamicSaleSystem.instance.GetCurrentAvailableSale());
			Assert.Same(oPopup, TopPopup());
		}

		[Fact]
		public void PlayWithNoLivesLeftShowsTheHeartsPopup()
		{
			LiveEventConfig.StartGame(new Hashtable());
			WaitForState(global::Game.eStates.map);
			ProgressTracking.Life oLife = global::Game.Get.progressTracking.life;
			while (oLife.lives > 0)
			{
				oLife.LostLife("Test");
			}

			Assert.True(Player.Host.Click("play"));
			EngineLoop.Step(2);
			UIHeartsPopup oHearts = TopPopup().GetComponent<UIHeartsPopup>();
			Assert.Equal("0", oHearts.m_LivesLabel.text);
			Assert.NotEmpty(oHearts.m_TimerLabel.text);
			Assert.True(Player.Host.Click("cancel"));
			EngineLoop.Step(2);
			Assert.Null(TopPopup());
			Assert.Equal(global::Game.eStates.map, global::Game.Get.gameState);
		}
	}
}
