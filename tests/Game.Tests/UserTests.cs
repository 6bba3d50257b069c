using System;
using System.Collections.Generic;
using ParseBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	/// <summary>
	/// Serialized with the UI tests because both share the engine loop and the saved-data folder.
	/// </summary>
	[Collection("Engine")]
	public class UserProgressTests
	{
		[Fact]
		public void ALevelResultIsReadBackAfterAReload()
		{
			// Only the constructor's resets are needed; the object itself is dropped.
			new UserWorld();
			ProgressTracking progress = new ProgressTracking();
			// RecordResult takes a level index, stars and score; after levels 0 and 1 are
			// recorded, the next level, index 2, is the max.
			progress.RecordResult(0, 3, 1200);
			progress.RecordResult(1, 1, 400);
			Assert.Equal(2, progress.maxLevel.levelIndex);

			zUserManager.Reset();
			ProgressTracking reloaded = new ProgressTracking();
			Assert.True(reloaded.GetLevel(0).mainPassed);
			Assert.Equal(1200, reloaded.GetLevel(0).progress.highScore);
			Assert.Equal(2, reloaded.maxLevel.levelIndex);
			// The last level recorded, index 1, is the last completed one.
			Assert.Equal(1, zFriendFlixUser.lastCompletedLevelIndex);
		}

		[Fact]
		public void AWorseReplayKeepsTheBestResult()
		{
			new UserWorld();
			ProgressTracking progress = new ProgressTracking();
			progress.RecordResult(0, 3, 1200);
			// Stars and high score are kept apart: the 3 stars come from the first run, 1500 from
			// the second, and the zero run changes neither.
			progress.RecordResult(0, 1, 1500);
			progress.RecordResult(0, 0, 0);

			Assert.Equal(3, progress.GetLevel(0).progress.stars);
			Assert.Equal(1500, progress.GetLevel(0).progress.highScore);
		}

		[Fact]
		public void ALifeLostOnAFailedRoundComesBackWhenItsTimerRunsOut()
		{
			new UserWorld();
			ProgressTracking.Life life = new ProgressTracking().GetLife(ProgressTracking.LifeType.LifeType_Standard);
			int max = life.lives;
			// A failed round drops one life and starts a refill timer whose date lies in the
			// future.
			life.LostLife("FailLevel");
			Assert.Equal(max - 1, life.lives);

			DateTime refresh;
			Assert.True(life.hasTimerStarted(out refresh));
			Assert.True(refresh > DateTime.UtcNow);

			// Rewriting the saved refresh date to five seconds ago makes the timer due, so reading
			// lives gives the full count back and the timer stops.
			LocalSaveData.setDate(life.GetLifeRefreshDateSaveKey(), DateTime.UtcNow.AddSeconds(-5), FBUtil.GetDateFormat());
			Assert.Equal(max, life.lives);
			Assert.False(life.hasTimerStarted(out refresh));
		}

		[Fact]
		public void OneIntervalGivesBackOneLifeOnlyAndTheNextTimerFollowsIt()
		{
			new UserWorld();
			ProgressTracking.Life life = new ProgressTracking().GetLife(ProgressTracking.LifeType.LifeType_Standard);
			int max = life.lives;
			life.LostLife("FailLevel");
			// Two lives are lost, but only one returns when the due date passes.
			life.LostLife("FailLevel");

			DateTime due = DateTime.UtcNow.AddSeconds(-5);
			LocalSaveData.setDate(life.GetLifeRefreshDateSaveKey(), due, FBUtil.GetDateFormat());
			Assert.Equal(max - 1, life.lives);

			DateTime next;
			Assert.True(life.hasTimerStarted(out next));
			// The next refresh should be the due time plus refillInterval, within two seconds, so
			// the refill counts from when the last one was due; counting from now would be off by
			// about five seconds.
			Assert.True(Math.Abs((next - due - life.refillInterval).TotalSeconds) < 2);
		}

		[Fact]
		public void UnlimitedLivesKeepAFailedRoundFromCostingALife()
		{
			new UserWorld();
			ProgressTracking.Life life = new ProgressTracking().GetLife(ProgressTracking.LifeType.LifeType_Standard);
			int max = life.lives;
			// With the UnlimitedHeart gift accepted, a failed round leaves the lives at their
			// maximum.
			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.UnlimitedHeart, 30, false, "Test");
			life.LostLife("FailLevel");
			Assert.Equal(max, life.lives);
		}
	}

	[Collection("Engine")]
	public class UserGiftTests
	{
		[Fact]
		public void AnAcceptedGiftLandsInTheInventoryAndStaysThere()
		{
			new UserWorld();
			// acceptGift returns true and adds the 2 hammers, and the count survives a reset of
			// the user.
			Assert.True(zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Hammer, 2, false, "Test"));
			Assert.Equal(2, PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer).count);

			zUserManager.Reset();
			Assert.Equal(2, PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer).count);
		}

		[Fact]
		public void ARequestIsNoGiftToKeep()
		{
			new UserWorld();
			// The BeatPuzzle gift is refused: acceptGift returns false and no inventory exists for
			// it afterwards.
			Assert.False(zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.BeatPuzzle, 1, false, "Test"));
			Assert.Null(PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.BeatPuzzle, false));
		}

		[Fact]
		public void AnOwnedOutfitRaisesTheLivesAndTheDailyBonus()
		{
			new UserWorld();
			int baseLives = zFriendFlixUser.MaxLives;
			Assert.True(zFriendFlixUser.AddChefOutfit(zCurrentUser.instance, 2, 10));
			// Adding an outfit that is already owned returns false; owning outfit 2 raises
			// MaxLives by its MaxHearts and sets the daily coin bonus to 10.
			Assert.False(zFriendFlixUser.AddChefOutfit(zCurrentUser.instance, 2, 10));

			Assert.Equal(baseLives + ChefShopManager.Get.GetOutfit(2).MaxHearts, zFriendFlixUser.MaxLives);
			Assert.Equal(10, zFriendFlixUser.GetDailyCoinBonus(zCurrentUser.instance));
			Assert.True(zFriendFlixUser.EquipChefOutfit(zCurrentUser.instance, 2, 0));
			// Outfit 1 was never added, so equipping it fails.
			Assert.False(zFriendFlixUser.EquipChefOutfit(zCurrentUser.instance, 1, 0));
		}
	}

	[Collection("Engine")]
	public class UserBackEndTests
	{
		static long ServerCoins(ParseServer server)
		{
			Dictionary<string, object> user = (Dictionary<string, object>)server.List("users")[0];
			return Convert.ToInt64(user["Coins"]);
		}

		[Fact]
		public void SpendingMoreCoinsThanThePlayerHasIsRefusedAndLeavesTheBalance()
		{
			UserWorld world = new UserWorld();
			ParseServer server = world.Connect();
			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Coins, 200, false, "Test");
			// Settle steps frames until the wrapper has no changes or pending work, so the 200
			// coins have reached the server.
			world.Settle();
			Assert.Equal(200, ServerCoins(server));

			CPurchaseResult refused = new CPurchaseResult();
			world.Run(CoinPurchaseProducts.instance.tryPurchaseProductCR("outfit_pastry", refused));
			world.Settle();
			// With 200 coins, outfit_pastry is refused and the server balance is left alone;
			// outfit_gourmet then succeeds and leaves 50, and the server and CParseWrapper.User
			// agree on it.
			Assert.Equal(CPurchaseResult.EResult.NotEnoughCoins, refused.m_oPurchaseResult);
			Assert.Equal(200, ServerCoins(server));

			CPurchaseResult bought = new CPurchaseResult();
			world.Run(CoinPurchaseProducts.instance.tryPurchaseProductCR("outfit_gourmet", bought));
			Assert.Equal(CPurchaseResult.EResult.Success, bought.m_oPurchaseResult);
			Assert.Equal(50, ServerCoins(server));
			int coins;
			Assert.True(CParseWrapper.User.TryGetInt("Coins", out coins));
			Assert.Equal(50, coins);
		}

		[Fact]
		public void SpentCoinsReportWhatTheyCost()
		{
			new UserWorld();
			zCurrentUser user = zCurrentUser.instance;
			// The first bucket costs 1.99 a coin: 40 coins report 80 (79.6 rounded), the next 80
			// take its last 60 coins for the remaining 119 plus 20 free ones, and the last 30 come
			// from the free bucket for 0.
			user.AddCoinBucket(100, 199);
			user.AddCoinBucket(50, 0);
			Assert.Equal(80, user.SpendCoins(40));
			Assert.Equal(119, user.SpendCoins(80));
			Assert.Equal(0, user.SpendCoins(30));
		}

		[Fact]
		public void AValueSavedToTheServerMergesBackIntoAFreshLocalStore()
		{
			UserWorld world = new UserWorld();
			world.Connect();
			// CompletedSurveys goes to both stores and DeviceOnly only to the local one; after the
			// local data is cleared and the user reloaded, a sync brings back only the server's
			// value.
			zCurrentUser.instance.setString("CompletedSurveys", "[\"s1\"]", UserDataStore.LocalAndServer);
			zCurrentUser.instance.setString("DeviceOnly", "x", UserDataStore.Local);
			zCurrentUser.instance.save(UserDataStore.LocalAndServer);
			world.Settle();

			zCurrentUser.instance.localData.clear();
			zCurrentUser.instance.save(UserDataStore.Local);
			zUserManager.Reset();
			Assert.False(zCurrentUser.instance.hasKey("CompletedSurveys", UserDataStore.Local));

			bool ok = false;
			world.Run(Sync.SyncCoroutine(b => ok = b, false, true));
			Assert.True(ok);
			Assert.Equal(new List<string> { "s1" }, zCurrentUser.instance.getListString("CompletedSurveys", UserDataStore.Local));
			Assert.False(zCurrentUser.instance.hasKey("DeviceOnly", UserDataStore.LocalAndServer));
		}

		[Fact]
		public void SyncMergesLevelResultsLevelByLevel()
		{
			ZUserData local = new ZUserData();
			// Each level is [stars, score], and the merge takes the higher stars and higher score
			// separately: [3,900] with [1,1000] gives [3,1000], [0,0] with [2,700] gives [2,700],
			// and [1,100], only on the server, is kept.
			local.setString(ProgressTracking.LEVEL_PROGRESS_KEY, "[[3,900],[0,0]]");
			ZUserData server = new ZUserData();
			server.setString(ProgressTracking.LEVEL_PROGRESS_KEY, "[[1,1000],[2,700],[1,100]]");
			Dictionary<string, object> merged = new Dictionary<string, object>();
			ProgressTracking.MergeSaveData(local, server, merged);
			// Numbers decode as doubles, so zUser.getInt converts them before comparing.
			System.Collections.ArrayList levels = (System.Collections.ArrayList)ZMiniJSON.Decode((string)merged[ProgressTracking.LEVEL_PROGRESS_KEY], ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);
			int[][] expected = { new[] { 3, 1000 }, new[] { 2, 700 }, new[] { 1, 100 } };
			Assert.Equal(expected.Length, levels.Count);
			for (int i = 0; i < expected.Length; ++i)
			{
				System.Collections.ArrayList level = (System.Collections.ArrayList)levels[i];
				Assert.Equal(expected[i][0], zUser.getInt(level[0]));
				Assert.Equal(expected[i][1], zUser.getInt(level[1]));
			}
		}

		[Fact]
		public void SyncMergesEachDynamicMessagesViewsAndKeepsThoseOnlyTheServerHas()
		{
			ZUserData local = new ZUserData();
			// Messages merge by UniqueID: sale takes the larger view count 3, welcome keeps its
			// local 1, and news comes from the server with its gift flag; a message without
			// HasReceivedGifts comes out False.
			local.setString("DynamicMessageSaveData", "[{\"UniqueID\":\"sale\",\"NumTimesSeen\":2},{\"UniqueID\":\"welcome\",\"NumTimesSeen\":1}]");
			ZUserData server = new ZUserData();
			server.setString("DynamicMessageSaveData", "[{\"UniqueID\":\"sale\",\"NumTimesSeen\":3},{\"UniqueID\":\"news\",\"NumTimesSeen\":4,\"HasReceivedGifts\":true}]");
			Dictionary<string, object> merged = new Dictionary<string, object>();
			DynamicMessagingSystem.MergeDynamicMessageData(local, server, merged);
			string seen = string.Empty;
			foreach (System.Collections.Hashtable message in (System.Collections.ArrayList)ZMiniJSON.Decode((string)merged["DynamicMessageSaveData"], ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble))
			{
				seen += message["UniqueID"] + ":" + zUser.getInt(message["NumTimesSeen"]) + ":" + message["HasReceivedGifts"] + " ";
			}
			Assert.Equal("sale:3:False welcome:1:False news:4:True ", seen);
		}
	}
}
