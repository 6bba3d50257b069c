/*
 * Tests the live-event systems: game events (streak and collection), daily challenges, dynamic
 * sales, micro events, map chests, the merge of saved event data, messages and culture-independent
 * reading of config numbers. Some tests add only the system they check to a bare "Systems" object
 * and load a config through LiveEventConfig.Load. Others start the whole game with
 * LiveEventConfig.StartGame and play it through Player.Host and the map. The constructor gives
 * each test an empty user folder and an unloaded config. The helpers build config entries in the
 * decoded-JSON shape, with dates relative to now, so each event lands before, inside or after its
 * window. WinLevelOne and Hammers are internal because other test classes use them too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using MatchThree;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which matters because the engine loop,
	/// the managers' instances and the config are shared statics.
	/// </summary>
	[Collection("Engine")]
	public class LiveEventTests
	{
		/// <summary>
		/// The sale config lists this product, and the offer lookup is checked for it.
		/// </summary>
		private const string SALE_PRODUCT = "coins_tier1";

		/// <summary>
		/// xUnit builds a new instance for each test, so this reset runs before every test in the
		/// class.
		/// </summary>
		public LiveEventTests()
		{
			EngineLoop.Reset();
			// A new folder per test, so no saved progress, challenge index or redeemed event from
			// an earlier test is read.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "events-tests", Guid.NewGuid().ToString("N"));
			// The player's data is read afresh from this test's folder, not kept from an earlier test.
			zUserManager.Reset();
			// The config is read again from the file as each test writes it, not kept from an
			// earlier test.
			GameConfig.Reset();
		}

		/// <summary>
		/// Builds one game event's entry as the config holds it, { Data: {...} }, always of type
		/// Streak. Offsets are from now in local time, so a start of -1 day and an end of +2 days
		/// makes an event that is running now.
		/// </summary>
		private static Hashtable GameEventEntry(string sName, TimeSpan oStart, TimeSpan oEnd, int nMinLevel = 0, TimeSpan? oAnnounce = null)
		{
			// MinLevel is stored as a double because the settings are decoded with numbers as
			// doubles, and the parser reads what that decoding yields.
			Hashtable oData = new Hashtable
			{
				{ "Name", sName },
				{ "EventType", "Streak" },
				{ "StartDate", LiveEventConfig.Local(oStart) },
				{ "EndDate", LiveEventConfig.Local(oEnd) },
				{ "MinLevel", (double)nMinLevel },
			};
			// Only an event given an announcement offset gets the key; for the others it is
			// absent.
			if (oAnnounce != null)
			{
				oData["AnnouncementDate"] = LiveEventConfig.Local(oAnnounce.Value);
			}
			return new Hashtable { { "Data", oData } };
		}

		// A week of daily challenges, one a day from oStart, each to send three friend hearts; the
		// gold reward gives one of aGoldRewards, or all of them when they are given.
		private static void LoadHeartsWeek(TimeSpan oStart, int nChallenges, ArrayList aGoldRewards = null)
		{
			// One coin reward at 100 percent, used as the normal reward and, when no gold list is
			// given, as the gold reward.
			Hashtable oReward = new Hashtable { { "RewardType", "Coins" }, { "RewardQuantity", 10.0 }, { "RewardPercentage", 100.0 } };
			ArrayList aChallenges = new ArrayList();
			for (int i = 0; i < nChallenges; i++)
			{
				// Each challenge is met once three friend hearts are sent.
				aChallenges.Add(new Hashtable { { "StatType", "SendFriendHearts" }, { "RequiredAmount", 3.0 } });
			}
			// The manager is added before the config is read, and the tests read its active event
			// straight after this returns.
			new GameObject("Systems").AddComponent<DailyChallengeEventManager>();
			// The null entry takes the shipped level challenge out, so the hearts week is the only
			// daily challenge. The end date is always six days ahead whatever oStart is.
			// EventCompleteRewardAmount is the length of the gold list when one is given (two
			// rewards give 2), so every gold reward is handed out; otherwise it is 1.
			LiveEventConfig.Load(new Hashtable
			{
				{ "DailyChallengeEventLevels", null },
				{ "DailyChallengeEventHearts", new Hashtable
					{
						{ "SystemVersion", 1.0 },
						{ "UniqueID", "hearts_week" },
						{ "StartDate", LiveEventConfig.Local(oStart) },
						{ "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(6)) },
						{ "Challenges", aChallenges },
						{ "EventCompleteRewardAmount", aGoldRewards != null ? (double)aGoldRewards.Count : 1.0 },
						{ "NormalRewards", new ArrayList { oReward } },
						{ "GoldRewards", aGoldRewards ?? new ArrayList { oReward } },
					}
				},
			});
		}

		/// <summary>
		/// Returns the first event with that name, or null when none has it.
		/// </summary>
		private static GameEvent FindEvent(string sName)
		{
			return GameEventManager.get.events.Find(e => e.m_Data.m_Name == sName);
		}

		/// <summary>
		/// Four windows: Now (started a day ago), Soon (starts in a day, announced a day ago), Over
		/// (ended a day ago) and HighLevel (running, but needing level 100000).
		/// </summary>
		[Fact]
		public void AGameEventIsAvailableOnlyInsideItsDatesAndAtItsLevelAndAnnouncedBefore()
		{
			new GameObject("Systems").AddComponent<GameEventManager>();
			// The shipped GameEvent keys are removed so only these four are parsed.
			LiveEventConfig.Load(LiveEventConfig.WithoutShippedEvents(new Hashtable
			{
				{ "GameEventNow", GameEventEntry("Now", TimeSpan.FromDays(-1), TimeSpan.FromDays(2)) },
				{ "GameEventSoon", GameEventEntry("Soon", TimeSpan.FromDays(1), TimeSpan.FromDays(3), 0, TimeSpan.FromDays(-1)) },
				{ "GameEventOver", GameEventEntry("Over", TimeSpan.FromDays(-5), TimeSpan.FromDays(-1)) },
				{ "GameEventHighLevel", GameEventEntry("HighLevel", TimeSpan.FromDays(-1), TimeSpan.FromDays(2), 100000) },
			}));

			// Four, not more, because the shipped events were removed.
			Assert.Equal(4, GameEventManager.get.events.Count);
			Assert.True(FindEvent("Now").IsAvailable(true));
			Assert.False(FindEvent("Soon").IsAvailable(true));
			Assert.True(FindEvent("Soon").IsAvailableForAnnouncements(true));
			Assert.False(FindEvent("Over").IsAvailable(true));
			Assert.False(FindEvent("Over").IsAvailableForAnnouncements(true));
			// A new player is below level 100000, so HighLevel fails on level even though its
			// dates hold.
			Assert.False(FindEvent("HighLevel").IsUserAtMinLevel());
			Assert.False(FindEvent("HighLevel").IsAvailable(true));

			// Now is the only event that is available, so it is the one activated.
			GameEvent oActive = GameEventManager.get.ActivateEvent();

			Assert.Same(FindEvent("Now"), oActive);
			Assert.Same(oActive, GameEventManager.get.availableEvent);
			// Soon is announceable but not available, so the announced event differs from the
			// active one.
			Assert.NotSame(oActive, GameEventManager.get.announceableEvent);
			Assert.NotNull(GameEventManager.get.announceableEvent);
		}

		/// <summary>
		/// No manager is involved: events are parsed straight from their entries. Two names keep
		/// two separate saves.
		/// </summary>
		[Fact]
		public void AGameEventsProgressIsSavedAndReadBackUnderItsOwnName()
		{
			Hashtable oStreak = GameEventEntry("Streak1", TimeSpan.FromDays(-1), TimeSpan.FromDays(2));
			Hashtable oOther = GameEventEntry("Streak2", TimeSpan.FromDays(-1), TimeSpan.FromDays(2));
			GameEvent oEvent = new GameEvent();
			oEvent.Parse(oStreak);
			GameEvent oOtherEvent = new GameEvent();
			oOtherEvent.Parse(oOther);

			oEvent.m_Progress.playedCount = 2;
			oEvent.m_Progress.purchasedContent.Add("premium_moves");
			oEvent.m_Progress.rewards.Add(new RewardProgress { collected = true });
			oEvent.m_Progress.collectionTierProgressList.Add(new CollectionTierProgress { itemsCollected = 7 });
			// Saved before InfoPopupSurfaced is called, yet its flag is read back below, so the
			// test expects that call to store the flag itself.
			oEvent.SaveProgress();
			oOtherEvent.m_Progress.failedCount = 1;
			oOtherEvent.SaveProgress();
			oEvent.InfoPopupSurfaced();

			// A new event parsed from the same entry loads the progress saved under its name.
			GameEvent oReloaded = new GameEvent();
			oReloaded.Parse(oStreak);
			GameEvent oOtherReloaded = new GameEvent();
			oOtherReloaded.Parse(oOther);

			Assert.Equal(2, oReloaded.m_Progress.playedCount);
			Assert.Equal(new[] { "premium_moves" }, oReloaded.m_Progress.purchasedContent);
			Assert.True(oReloaded.m_Progress.rewards[0].collected);
			Assert.Equal(7, oReloaded.m_Progress.collectionTierProgressList[0].itemsCollected);
			Assert.True(oReloaded.m_Progress.infoPopupSurfaced);
			// The other event's failure stays in its own save and does not show up in this one.
			Assert.Equal(0, oReloaded.m_Progress.failedCount);
			Assert.Equal(1, oOtherReloaded.m_Progress.failedCount);
			Assert.Equal(0, oOtherReloaded.m_Progress.playedCount);
		}

		/// <summary>
		/// One challenge, started an hour ago, so it is current.
		/// </summary>
		[Fact]
		public void ADailyChallengeCountsTheStatItsConfigNamesAndCompletes()
		{
			LoadHeartsWeek(TimeSpan.FromHours(-1), 1);

			DailyChallengeEvent oEvent = DailyChallengeEventManager.instance.m_ActiveEvent;
			Assert.NotNull(oEvent);
			DailyChallenge oChallenge = oEvent.GetCurrentChallenge();
			Assert.Equal(Stat.StatType.SendFriendHearts, oChallenge.m_StatType);

			// Two of the three hearts needed.
			StatWatcherManager.instance.ReportStat(Stat.StatType.SendFriendHearts, 2);
			// A stat the challenge does not name leaves its count unchanged.
			StatWatcherManager.instance.ReportStat(Stat.StatType.CollectAnyGem, 5, 0, "p1");
			Assert.Equal(2.0, oChallenge.m_dCurrentAmount);
			Assert.False(oEvent.m_bPendingGoldReward);

			// 2 + 4 would make 6; the count stops at the 3 required, and completing the challenge
			// sets the pending gold reward.
			StatWatcherManager.instance.ReportStat(Stat.StatType.SendFriendHearts, 4);

			Assert.Equal(3.0, oChallenge.m_dCurrentAmount);
			Assert.True(oEvent.m_bPendingGoldReward);
		}

		// Two gold rewards at 100 percent each sum past 100: asked for both, the gold reward gives both.
		[Fact]
		public void AGoldRewardAskingForEveryRewardGivesThemAllThoughTheirPercentagesSumPast100()
		{
			// Two gold rewards make EventCompleteRewardAmount 2, so both are due although 100 +
			// 100 percent sums past 100.
			LoadHeartsWeek(TimeSpan.FromHours(-1), 1, new ArrayList
			{
				new Hashtable { { "RewardType", "Coins" }, { "RewardQuantity", 10.0 }, { "RewardPercentage", 100.0 } },
				new Hashtable { { "RewardType", "Hammer" }, { "RewardQuantity", 3.0 }, { "RewardPercentage", 100.0 } },
			});
			// A UI host with no gift popup prefab; the queued gifts are shown by hand below.
			UIGlobal oUI = new GameObject("UIGlobal").AddComponent<UIGlobal>();
			oUI.m_GiftPopupPrefab = null;
			DailyChallengeEvent oEvent = DailyChallengeEventManager.instance.m_ActiveEvent;
			// Three hearts meet the single challenge, so the gold reward is pending.
			StatWatcherManager.instance.ReportStat(Stat.StatType.SendFriendHearts, 3);
			int nHammers = Hammers();

			// Run on a worker with a ten-second limit: a call that never returns fails the assert
			// instead of hanging the run.
			Assert.True(System.Threading.Tasks.Task.Run(() => oEvent.CollectGoldReward()).Wait(TimeSpan.FromSeconds(10)));
			oUI.ShowQueuedGifts();
			// The second gold reward's three hammers reached the inventory.
			Assert.Equal(nHammers + 3, Hammers());
		}

		[Fact]
		public void ADailyChallengeWaitingForItsDayStartsJustTheNextOneWhenThePlayerComesBackDaysLater()
		{
			// The first challenge's reward was collected; the second waited for its day, and two days went by.
			zCurrentUser.instance.setString("DailyChallengeEventSaveData", "[{\"UniqueID\":\"hearts_week\",\"SystemVersion\":1,\"ChallengeIndex\":0,\"PendingNextChallengeWhenDateValid\":true}]", UserDataStore.LocalAndServer);
			// Started 49 hours ago, that is two days and an hour, so by date the third challenge
			// (index 2) would be due. The saved index 0 with a pending next challenge should move
			// on to index 1 only.
			LoadHeartsWeek(TimeSpan.FromHours(-49), 3);

			DailyChallengeEvent oEvent = DailyChallengeEventManager.instance.m_ActiveEvent;
			Assert.Equal(1, oEvent.GetChallengeIndex());
			// The stat counts toward the challenge at index 1.
			StatWatcherManager.instance.ReportStat(Stat.StatType.SendFriendHearts, 2);
			Assert.Equal(2.0, oEvent.GetCurrentChallenge().m_dCurrentAmount);
		}

		/// <summary>
		/// Sale dates are written in UTC, unlike game events. One product, bought at most once.
		/// </summary>
		private static Hashtable Sale(string sSaleID, TimeSpan oStart, TimeSpan oEnd)
		{
			return new Hashtable
			{
				{ "SaleID", sSaleID },
				{ "AnalyticsID", sSaleID + "_analytics" },
				{ "Dates", new Hashtable { { "Method", "StartAndEndDates" }, { "Data", new Hashtable { { "StartDate", LiveEventConfig.Utc(oStart) }, { "EndDate", LiveEventConfig.Utc(oEnd) } } } } },
				{ "SaleProducts", new Hashtable { { "Method", "ProductList" }, { "Data", new Hashtable { { "Products", new ArrayList { SALE_PRODUCT } } } } } },
				{ "RequireDynamicPrefab", false },
				{ "MaxPurchases", 1.0 },
			};
		}

		/// <summary>
		/// The sale system, its application host and the IAP manager prefab are set up before the
		/// config is read.
		/// </summary>
		[Fact]
		public void ADynamicSaleFromConfigIsOfferedInItsWindowOnly()
		{
			GameObject oSystems = new GameObject("Systems");
			oSystems.AddComponent<zApplication>();
			oSystems.AddComponent<DynamicSaleSystem>();
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("IAPManager"));
			LiveEventConfig.Load(new Hashtable
			{
				{ "DynamicSalesRequiredLevel", 0.0 },
				{ "DynamicSalesCurrentSale", Sale("spring_sale", TimeSpan.FromDays(-1), TimeSpan.FromDays(2)) },
			});
			// Two frames let the new components start and build the sales from the config.
			EngineLoop.Step(2);

			DynamicSaleSystem.Sale oSale = DynamicSaleSystem.instance.GetCurrentAvailableSale();
			Assert.NotNull(oSale);
			Assert.Equal("spring_sale", oSale.SaleID);
			Assert.Equal(new[] { SALE_PRODUCT }, oSale.Products);
			// The sale's product is also listed as an offer outside the store's usual catalogue.
			Assert.NotNull(SpecialOfferRes.FindOutsideOffer(SALE_PRODUCT));

			// A window that starts in three days replaces the running one.
			LiveEventConfig.Load(new Hashtable
			{
				{ "DynamicSalesRequiredLevel", 0.0 },
				{ "DynamicSalesCurrentSale", Sale("summer_sale", TimeSpan.FromDays(3), TimeSpan.FromDays(5)) },
			});
			// The sales are rebuilt by hand from the reloaded config; nothing is offered before
			// the window opens.
			DynamicSaleSystem.instance.BuildSales();

			Assert.Null(DynamicSaleSystem.instance.GetCurrentAvailableSale());
		}

		/// <summary>
		/// One micro event runs now for as long as its window lasts; the other opens in two days,
		/// with a fixed duration.
		/// </summary>
		[Fact]
		public void AnUnlimitedLivesMicroEventIsRedeemedInItsWindowAndNotBefore()
		{
			new GameObject("Systems").AddComponent<MicroEvents>();
			LiveEventConfig.Load(new Hashtable
			{
				{ "MicroEventsConfig", new ArrayList
					{
						new Hashtable { { "SystemVersion", 1.0 }, { "Type", "UnlimitedLives" }, { "UniqueID", "lives_now" }, { "StartDate", LiveEventConfig.Local(TimeSpan.FromHours(-1)) }, { "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(1)) }, { "ActiveWhileEventIs", true } },
						new Hashtable { { "SystemVersion", 1.0 }, { "Type", "UnlimitedLives" }, { "UniqueID", "lives_later" }, { "StartDate", LiveEventConfig.Local(TimeSpan.FromDays(2)) }, { "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(3)) }, { "Duration", 3600.0 } },
					}
				},
			});
			// Three frames let the micro-event system check its windows and redeem.
			EngineLoop.Step(3);

			// The stored list holds only the running event's id, so the later one was not redeemed
			// early.
			Assert.Equal("lives_now", zCurrentUser.instance.getString("RedeemedMicroEvents", string.Empty, UserDataStore.LocalAndServer));
		}
	


		// The started game: the map is up and idle.
		private static void WaitForMap()
		{
			// Also waits for no queued state, so no state change is still pending when the map is
			// used.
			ObstacleRound.Step(() => global::Game.Get != null && global::Game.Get.gameState == global::Game.eStates.map && Map.Get != null && global::Game.Get.queuedState == global::Game.eStates.none, 600);
		}

		// Level 1, picked on the map and won with the given star's score.
		internal static void WinLevelOne(int nStar)
		{
			// Level 1 is the map's current point, so this enters it.
			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Puzzle puzzle = Puzzle.get;
			// Won on its last move: no moves are left to turn into points.
			while (puzzle.movesEvent.movesLeft > 0)
			{
				// Moves are used up one by one until none are left.
				puzzle.movesEvent.IncMoveCount();
			}
			// The score is set to exactly that star's threshold, so nStar 0 gives one star and
			// nStar 1 gives two.
			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[nStar]);
			puzzle.CheckRoundOver();
			WaitForMap();
		}

		internal static int Hammers()
		{
			// The inventory may not exist yet; it then counts as zero hammers.
			PowerupInventoryEvent.Inventory oInventory = PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer, false);
			return oInventory != null ? oInventory.count : 0;
		}

		// A swap whose match takes a piece that carries a collection badge, or null.
		private static CBoardAnalyzer.CPotentialMatch MoveOntoABadge(Puzzle puzzle)
		{
			// Returns the first swap found, in the board analyzer's order.
			foreach (CBoardAnalyzer.CPotentialMatch pm in puzzle.MatchThree_GetBoardAnalyzer().GetPotentialMatches())
			{
				// Taps, merges and matches without blocks are skipped; only plain swaps are
				// checked for badges.
				if (pm.m_bTap || pm.m_bMerge || pm.m_pBlocks == null)
					continue;
				foreach (CBoardAnalyzer.CMatchBlock block in pm.m_pBlocks)
				{
					foreach (BoardSpot bs in block.ToList(puzzle))
					{
						// The block's spots are those after the swap: the two swapped pieces trade places.
						CRPair cr = bs.coordinates == pm.m_crTo ? pm.m_crFrom : bs.coordinates == pm.m_crFrom ? pm.m_crTo : bs.coordinates;
						// For example, a spot equal to m_crTo is read at m_crFrom, where the piece
						// that moves there sits now.
						PuzzlePiece pp = puzzle.GetBoardSpot(cr).puzzlePiece;
						if (pp != null && pp.GetComponentInChildren<CustomCollectionItemBadge>() != null)
							return pm;
					}
				}
			}
			return null;
		}

		[Fact]
		public void WinningALevelOfACollectionEventFillsItsTierAndGrantsTheTierRewardOnce()
		{
			// Each badge is worth 4, with one badge kind (weight 1). Tier 1 needs 3 and gives 2
			// hammers; tier 2 needs 1000, so it is never filled here.
			Hashtable oBadge = new Hashtable { { "puzzlePieceBadgePrefab", "GameEvent/CollectionBadge" }, { "value", 4.0 }, { "weight", 1.0 } };
			LiveEventConfig.StartGame(new Hashtable
			{
				{ "GameEventSpring", new Hashtable
					{
						{ "Data", new Hashtable { { "Name", "Spring" }, { "EventType", "Collection" }, { "AlwaysActiveWhenAvailable", true }, { "StartDate", LiveEventConfig.Local(TimeSpan.FromDays(-1)) }, { "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(2)) } } },
						{ "Rewards", new Hashtable { { "rewardList", new ArrayList
							{
								new Hashtable { { "rewardID", "tier1" }, { "gifts", new ArrayList { new Hashtable { { "gift", "hammer" }, { "quantity", 2.0 } } } } },
								new Hashtable { { "rewardID", "tier2" }, { "gifts", new ArrayList { new Hashtable { { "gift", "hammer" }, { "quantity", 5.0 } } } } },
							} } } },
						{ "Collection", new Hashtable
							{
								{ "dropDataList", new ArrayList { new Hashtable { { "dropDataID", "flower" }, { "fallbackSimpleDropRate", 1.0 }, { "fallbackExpectedCreateAmount", 1.0 }, { "valueData", new ArrayList { oBadge } } } } },
								{ "tierList", new ArrayList
									{
										new Hashtable { { "requiredCollectibleAmount", 3.0 }, { "customRewardID", "tier1" }, { "dropDataID", "flower" } },
										new Hashtable { { "requiredCollectibleAmount", 1000.0 }, { "customRewardID", "tier2" }, { "dropDataID", "flower" } },
									}
								},
							}
						},
					}
				},
			});
			// The random seed is fixed before the level is entered, so its board and drops repeat
			// from run to run.
			UnityEngine.Random.InitState(1);
			WaitForMap();
			GameEvent oEvent = GameEventManager.get.activeEvent;
			Assert.Same(GameEventManager.get.availableEvent, oEvent);
			// The map's collection button shows while the event runs.
			Assert.True(Map.Get.m_pMapHUDComponent.transform.Find("Collection").gameObject.activeSelf);
			int nHammers = Hammers();

			// Level 1 starts with a badge on a gem; matches are made until one takes a badge.
			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			ObstacleRound.Settle();
			Puzzle puzzle = Puzzle.get;
			CustomCollection.PuzzleDropData oDrops = oEvent.m_CustomCollection.GetPuzzleDropDataList()[0];
			// Stops at the first badge collected, or when the round ends without one.
			while (oDrops.numCollectedInPuzzle == 0 && !puzzle.isRoundOver)
			{
				ObstacleRound.Move(MoveOntoABadge(puzzle) ?? ObstacleRound.FindMove(bs => true));
			}
			int nCollected = oDrops.totalValueCollectedInPuzzle;
			// One badge is worth 4, so a single badge collected gives at least 4.
			Assert.True(nCollected >= 4);
			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
			puzzle.CheckRoundOver();
			WaitForMap();

			// The first tier is full, the rest spills into the second; the first tier's reward is given.
			Assert.Equal(3, oEvent.m_Progress.collectionTierProgressList[0].itemsCollected);
			Assert.Equal(nCollected - 3, oEvent.m_Progress.collectionTierProgressList[1].itemsCollected);
			Assert.Equal(1, oEvent.m_Progress.collectionActiveIndex);
			Assert.True(oEvent.m_Progress.rewards[0].collected);
			Assert.False(oEvent.m_Progress.rewards[1].collected);
			Assert.Equal(nHammers + 2, Hammers());

			// Won again, the level adds nothing more: the first tier's reward is not given again.
			WinLevelOne(0);
			Assert.Equal(3, oEvent.m_Progress.collectionTierProgressList[0].itemsCollected);
			Assert.Equal(nHammers + 2, Hammers());
		}

		[Fact]
		public void ACollectionLevelStartsWithTheBadgesItsDropRateGivesNotJustTheForcedOne()
		{
			// One tier that cannot be filled and no rewards: only the badges made at the start are
			// checked.
			Hashtable oBadge = new Hashtable { { "puzzlePieceBadgePrefab", "GameEvent/CollectionBadge" }, { "value", 1.0 }, { "weight", 1.0 } };
			LiveEventConfig.StartGame(new Hashtable
			{
				{ "GameEventSpring", new Hashtable
					{
						{ "Data", new Hashtable { { "Name", "Spring" }, { "EventType", "Collection" }, { "AlwaysActiveWhenAvailable", true }, { "StartDate", LiveEventConfig.Local(TimeSpan.FromDays(-1)) }, { "EndDate", LiveEventConfig.Local(TimeSpan.FromDays(2)) } } },
						{ "Collection", new Hashtable
							{
								{ "dropDataList", new ArrayList { new Hashtable { { "dropDataID", "flower" }, { "fallbackSimpleDropRate", 1.0 }, { "fallbackExpectedCreateAmount", 1.0 }, { "valueData", new ArrayList { oBadge } } } } },
								{ "tierList", new ArrayList { new Hashtable { { "requiredCollectibleAmount", 1000.0 }, { "dropDataID", "flower" } } } },
							}
						},
					}
				},
			});
			WaitForMap();

			// A drop rate of 1 gives every gem that can take a badge one at the start, not only the
			// one forced onto a gem when none got a badge.
			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			// More than one badge was made when the level started.
			Assert.True(GameEventManager.get.activeEvent.m_CustomCollection.GetPuzzleDropDataList()[0].numGeneratedInPuzzle > 1);
		}

		[Fact]
		public void AStarGatedMapRewardIsCollectedOnceItsChapterHasItsStars()
		{
			LiveEventConfig.StartGame(new Hashtable());
			WaitForMap();
			int nHammers = Hammers();
			// The first chest on the map, read before any level is played.
			LevelMapReward oReward = MapRewards.instance.m_LevelRewards[0];

			// Level 1 passed with one star: the chest at level 1 wants two in the chapter.
			WinLevelOne(0);
			// Frames for the map to check its chests after returning.
			EngineLoop.Step(40);
			Assert.False(oReward.isCollected());
			Assert.Null(UIGlobal.instance.topPopup());

			// Level 1 played again for two stars: the chapter holds them, the map opens the chest and
			// offers its gift; the chest is collected once the gift is accepted.
			WinLevelOne(1);
			EngineLoop.Step(40);
			// The chest is not collected yet while its gift popup is up.
			Assert.False(oReward.isCollected());
			Assert.True(Player.Host.Click("gift_collect"));
			Assert.True(Player.Host.Click("gift_close"));
			EngineLoop.Step(40);
			Assert.True(oReward.isCollected());
			// The chest's gift is two hammers.
			Assert.Equal(nHammers + 2, Hammers());

			// Back on the map once more, the chest stays collected and gives nothing more.
			ZEventSystem.Raise(new GameRequestStateEvent(global::Game.eStates.map, global::Game.eStates.map));
			EngineLoop.Step(2);
			WaitForMap();
			EngineLoop.Step(40);
			Assert.Null(UIGlobal.instance.topPopup());
			Assert.Equal(nHammers + 2, Hammers());
		}

		[Fact]
		public void ASyncMergeKeepsTheEventProgressOnlyTheServerHas()
		{
			// Local and server saves share one entry (Spring, levels_week) with different values;
			// the server also has one the local save lacks.
			ZUserData oLocal = new ZUserData();
			oLocal.setString(GameEvent.SAVE_DATA_KEY, "[{\"eventID\":\"Spring\",\"playedCount\":1}]");
			oLocal.setString("DailyChallengeEventSaveData", "[{\"UniqueID\":\"levels_week\",\"ChallengeIndex\":1}]");
			ZUserData oServer = new ZUserData();
			oServer.setString(GameEvent.SAVE_DATA_KEY, "[{\"eventID\":\"Spring\",\"playedCount\":2},{\"eventID\":\"Harvest\",\"playedCount\":5}]");
			oServer.setString("DailyChallengeEventSaveData", "[{\"UniqueID\":\"levels_week\",\"ChallengeIndex\":0},{\"UniqueID\":\"hearts_week\",\"ChallengeIndex\":2}]");
			Dictionary<string, object> oMerged = new Dictionary<string, object>();
			// The game-event merge is a method of a manager instance, so one is created; the
			// daily-challenge merge is static.
			new GameObject("Systems").AddComponent<GameEventManager>().MergeGameEventSaveData(oLocal, oServer, oMerged);
			DailyChallengeEventManager.MergeChallengeData(oLocal, oServer, oMerged);

			ArrayList oEvents = (ArrayList)ZMiniJSON.Decode((string)oMerged[GameEvent.SAVE_DATA_KEY], ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
			// Two entries: the shared one, then the server-only Harvest with its 5 plays.
			Assert.Equal(2, oEvents.Count);
			Assert.Equal("Harvest", ((Hashtable)oEvents[1])["eventID"]);
			Assert.Equal(5.0, ((Hashtable)oEvents[1])["playedCount"]);
			ArrayList oChallenges = (ArrayList)ZMiniJSON.Decode((string)oMerged["DailyChallengeEventSaveData"], ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
			// Likewise for challenges: levels_week once, then the server's hearts_week at index 2.
			// Numbers come back as doubles from the decoding.
			Assert.Equal(2, oChallenges.Count);
			Assert.Equal("hearts_week", ((Hashtable)oChallenges[1])["UniqueID"]);
			Assert.Equal(2.0, ((Hashtable)oChallenges[1])["ChallengeIndex"]);
		}

		[Fact]
		public void AMessageSeenBeforeHasNoMapButtonOnceItsHardEndOrItsDurationHasPassed()
		{
			DateTime oNow = DateTime.UtcNow;
			// Both messages take a 24-hour duration; they differ only in the later date, one hour
			// ago here against two days ahead below.
			DynamicMessagingSystem.DynamicMessage oMessage = new DynamicMessagingSystem.DynamicMessage(1.0, "news", "DurationAndHardEndDate", oNow.AddDays(-5), oNow.AddDays(-4), 24.0, oNow.AddHours(-1), false, 0.0, 1, null, null, null, false, null, true, null, 0);
			Hashtable oSeen = new Hashtable { { "FirstTimeSeen", oNow.AddDays(-4).ToString() } };
			DynamicMessagingSystem.DynamicMessage oLasting = new DynamicMessagingSystem.DynamicMessage(1.0, "news", "DurationAndHardEndDate", oNow.AddDays(-5), oNow.AddDays(-4), 24.0, oNow.AddDays(2), false, 0.0, 1, null, null, null, false, null, true, null, 0);

			// Seen four days ago, and the date one hour ago has passed: no map button.
			Assert.False(oMessage.InDateRange(oSeen));
			// First seen 30 hours ago, more than the 24-hour duration: out of range even though
			// the later date is two days away.
			Assert.False(oLasting.InDateRange(new Hashtable { { "FirstTimeSeen", oNow.AddHours(-30).ToString() } }));
			// First seen 20 hours ago, inside 24: still in range.
			Assert.True(oLasting.InDateRange(new Hashtable { { "FirstTimeSeen", oNow.AddHours(-20).ToString() } }));
		}

		// A collection's drop rate given as text ("0.5") is read the same on a device whose decimal
		// separator is a comma (German), as is one given as a number.
		[Fact]
		public void ACollectionsDropRatesAreReadAlikeOnADeviceWithACommaDecimalSeparator()
		{
			CultureInfo oCulture = CultureInfo.CurrentCulture;
			// The current thread's culture is switched to German, where "0.5" would use a comma.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				CustomCollectionDropData oDropData = new CustomCollectionDropData();
				// The rate is given as text and the amount as a number, so both ways of reading
				// are covered.
				oDropData.FromJSON(new Hashtable { { "fallbackSimpleDropRate", "0.5" }, { "fallbackExpectedCreateAmount", 1.5 } });
				Assert.Equal(0.5f, oDropData.fallbackSimpleDropRate);
				Assert.Equal(1.5f, oDropData.fallbackExpectedCreateAmount);
			}
			finally
			{
				// The original culture is restored even when an assert fails, so later tests run
				// in it.
				CultureInfo.CurrentCulture = oCulture;
			}
		}
	}
}
