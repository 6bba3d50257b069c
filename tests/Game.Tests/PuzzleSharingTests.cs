using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FacebookBackend;
using ParseBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// From the game's start, with the friends the FacebookFriends resource gives: Ana sends a hammer,
	// Ben a life, Chloe asks for help with level 1.
	[Collection("Engine")]
	public class PuzzleSharingTests : IDisposable
	{
		public PuzzleSharingTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sharing-tests", Guid.NewGuid().ToString("N"));
			zUserManager.Reset();
			Player.Host.Start(Application.persistentDataPath);
			SocialTests.RunUntil(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing && Map.Get != null);
		}

		public void Dispose()
		{
			ZFacebook.Logout();
			EngineLoop.Reset();
		}

		static string Friend(int n)
		{
			FacebookServer oFacebook = FacebookServer.instance;
			return oFacebook.FriendsOf(oFacebook.deviceUserId)[n];
		}

		static T Find<T>() where T : Component
		{
			foreach (GameObject oRoot in EngineLoop.RootObjects())
			{
				T oFound = oRoot.GetComponentInChildren<T>();
				if (oFound != null)
				{
					return oFound;
				}
			}
			return null;
		}

		// Logs in through Facebook and opens the mailbox with the friends' three requests.
		static void OpenMailbox()
		{
			zdkinit.instance.ConnectFacebook();
			SocialTests.RunUntil(() => zCurrentUser.instance.isLoggedIn());
			Assert.True(Player.Host.Click("mailbox"));
			SocialTests.RunUntil(() => Find<UIFriendGift>() != null);
			Assert.Equal(3, Find<Mailbox.UIMailbox>().GetComponentsInChildren<UIFriendGift>().Length);
		}

		[Fact]
		public void AFriendsGiftAcceptedFromTheMailboxLandsInTheInventory()
		{
			OpenMailbox();
			PowerupInventoryEvent.Inventory oHammers = PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer, false);
			int nHammers = oHammers.count;

			Assert.True(Player.Host.Click("mailbox accept"));

			Assert.Equal(nHammers + 1, oHammers.count);
			Assert.DoesNotContain(zFriendFlixUser.appRequests, r => r.m_FromID == Friend(0));
			Assert.Equal(2, FacebookServer.instance.RequestsTo(FacebookServer.instance.deviceUserId).Count);
		}

		// Not logged in yet: asking logs in through Facebook, then the friends popup lists the friends.
		[Fact]
		public void AfterALostLevelTheHelpRequestGoesToTheChosenFriend()
		{
			Assert.True(Player.Host.Click("play"));
			ObstacleRound.Settle();
			Assert.True(Player.Host.Click("pause"));
			Assert.True(Player.Host.Click("quit"));
			Assert.True(Player.Host.Click("quit_confirmed"));
			SocialTests.RunUntil(() => Find<UIPuzzleSharingRequestHelp>() != null);

			Assert.True(Player.Host.Click("ask friends"));
			SocialTests.RunUntil(() => Find<UIInviteFriends>() != null);
			Assert.True(Player.Host.Click("pick friend"));
			Assert.True(Player.Host.Click("send"));

			Hashtable oRequest = (Hashtable)Assert.Single(FacebookServer.instance.RequestsTo(Friend(0)));
			Hashtable oData = (Hashtable)ZMiniJSON.Decode((string)oRequest["data"], ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt);
			Assert.Equal(1, oData["Gift_BeatPuzzle"]);
			Assert.Equal(true, oData["isrequest"]);
			Assert.Empty(FacebookServer.instance.RequestsTo(Friend(1)));
			Assert.Null(Find<UIInviteFriends>());
		}

		[Fact]
		public void AFriendsLevelPlayedFromTheMailboxAndWonSendsTheCompletionAndCountsAFriendHelped()
		{
			OpenMailbox();
			Assert.True(Player.Host.Click("mailbox play"));
			ObstacleRound.Settle();
			Puzzle oPuzzle = Puzzle.get;
			Assert.True(global::Game.Get.puzzleContext.puzzleSharing);

			oPuzzle.progressEvent.AdjustScore(oPuzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
			oPuzzle.CheckRoundOver();
			SocialTests.RunUntil(() => Map.Get != null && !CParseWrapper.instance.hasPendingWork);

			Assert.Equal(1, PuzzleSharingManager.get.GetFriendsHelpedCount());
			ParseResponse oFetched = ParseServer.current.Handle("POST", "functions/fetchMessages", new Dictionary<string, object> { { "FacebookID", Friend(2) } }, ZParse.SessionToken);
			string sMessages = (string)((Hashtable)ZMiniJSON.Decode(oFetched.m_Text, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt))["result"];
			Assert.Contains("\"Message\":\"I beat level 1 for you!\"", sMessages);
			Assert.DoesNotContain(zFriendFlixUser.appRequests, r => r.m_FromID == Friend(2));
		}
	}
}
