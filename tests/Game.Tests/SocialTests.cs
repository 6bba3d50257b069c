/*
 * Runs the social layer against the Facebook, Parse and Google Play Games backend servers. It
 * covers login and its persistence across Init calls, friends and app requests, the friends
 * high-score server, friends shown on map nodes, a second device linked to the same Facebook user,
 * and gift pushes. The helpers build up in steps: RunUntil steps frames with real time between
 * them, StartSdk brings up only the SDK, StartGame brings up the whole game on the map, and
 * ClickConnect presses the map's connect button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FacebookBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	/// <summary>
	/// Belonging to xUnit's "Engine" collection keeps these tests from running in parallel with
	/// other classes in that collection that drive the same engine state.
	/// </summary>
	[Collection("Engine")]
	public class SocialTests : IDisposable
	{
		public SocialTests()
		{
			EngineLoop.Reset();
			// A GUID in "N" format gives each test a data folder of its own.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "social-tests", Guid.NewGuid().ToString("N"));
		}

		public void Dispose()
		{
			// Logging out comes before the reset because a Facebook login survives Init, as
			// TheFacebookLoginIsKeptForTheNextRunUntilLogout shows. Without it, the next test
			// would start logged in.
			ZFacebook.Logout();
			EngineLoop.Reset();
		}

		/// <summary>
		/// This relies on GetFriends calling back before it returns. When nobody is logged in, the
		/// test expects the result to stay null.
		/// </summary>
		static List<Dictionary<string, object>> Friends()
		{
			List<Dictionary<string, object>> oFriends = null;
			ZFacebook.GetFriends(oList => oFriends = oList);
			return oFriends;
		}

		// Runs frames until the condition holds; the SDK works on other threads, so frames are
		// given real time too.
		internal static void RunUntil(Func<bool> condition)
		{
			System.Diagnostics.Stopwatch oWatch = System.Diagnostics.Stopwatch.StartNew();
			// The loop gives up after ten seconds without failing, so callers assert the condition
			// themselves afterwards.
			while (!condition() && oWatch.Elapsed < TimeSpan.FromSeconds(10))
			{
				EngineLoop.Step(1);
				System.Threading.Thread.Sleep(2);
			}
		}

		// Starts the SDK as the game's start does and runs frames until its services are up.
		static zdkinit StartSdk()
		{
			new GameObject("ZProcessor").AddComponent<ZProcessor>();
			zdkinit oSdk = new GameObject("zdkinit").AddComponent<zdkinit>();
			RunUntil(() => dravalinUtils.IsOnline);
			// This assert is what turns a RunUntil timeout into a test failure.
			Assert.True(dravalinUtils.IsOnline);
			return oSdk;
		}

		[Fact]
		public void AFacebookLoginLogsTheLocalUserInAndListsItsFriends()
		{
			ZFacebook.Init("app", null);
			Assert.False(ZFacebook.IsLoggedIn);
			Assert.Null(Friends());

			bool bLoggedIn = false;
			ZFacebook.Login(new[] { "user_friends" }, b => bLoggedIn = b);

			// No frames are stepped, so the login callback must have run during Login itself.
			Assert.True(bLoggedIn);
			Assert.Equal(FacebookServer.instance.deviceUserId, Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
			List<string> oNames = Friends().ConvertAll(f => (string)f["name"]);
			Assert.Equal(new[] { "Ana Lima", "Ben Okafor", "Chloe Martin" }, oNames.ToArray());
		}

		[Fact]
		public void TheFacebookLoginIsKeptForTheNextRunUntilLogout()
		{
			ZFacebook.Init("app", null);
			ZFacebook.Login(null, null);

			// A second Init stands for the game's next run.
			ZFacebook.Init("app", null);
			Assert.True(ZFacebook.IsLoggedIn);

			ZFacebook.Logout();
			ZFacebook.Init("app", null);
			Assert.False(ZFacebook.IsLoggedIn);
		}

		[Fact]
		public void AnAppRequestSentToAFriendIsReadOnTheFriendsSide()
		{
			ZFacebook.Init("app", null);
			ZFacebook.Login(null, null);
			string sMe = ZFacebook.UserId;
			// Index 1 is the second friend in the name order above. "999" is no friend, and the
			// callback's recipient list leaves it out.
			string sFriend = (string)Friends()[1]["id"];
			bool bSent = false;
			List<string> oReached = null;
			ZFacebook.SendAppRequest("Help!", "Beat level 5 for me", Facebook.Unity.OGActionType.SEND, "lifeline", new[] { sFriend, "999" }, "{\"beatpuzzle\":5,\"isrequest\":true}",
				(b, sId, oTo) => { bSent = b; oReached = oTo; });
			Assert.True(bSent);
			Assert.Equal(new[] { sFriend }, oReached.ToArray());

			// Switching the device user and logging in again reads the request from the friend's
			// side. There, "from" holds the sender's id.
			FacebookServer.instance.SwitchDeviceUser(sFriend);
			ZFacebook.Login(null, null);
			List<Dictionary<string, object>> oRequests = null;
			ZFacebook.GetAppRequests(o => oRequests = o);

			Dictionary<string, object> oRequest = Assert.Single(oRequests);
			Assert.Equal(sMe, ((Dictionary<string, object>)oRequest["from"])["id"]);
			Assert.Equal("Beat level 5 for me", oRequest["message"]);
			Assert.True(ZFacebook.DeleteAppRequest((string)oRequest["id"]));
			ZFacebook.GetAppRequests(o => oRequests = o);
			Assert.Empty(oRequests);
		}

		[Fact]
		public void ConnectingFacebookThroughTheSdkGivesTheFacebookZid()
		{
			zdkinit oSdk = StartSdk();
			List<DRAVALINUserZidAvailableEvent> oZids = new List<DRAVALINUserZidAvailableEvent>();
			// The delegate is kept in a variable so the same instance can be removed. Removal sits
			// in finally so a failed wait leaves no listener for later tests.
			ZEventSystem.EventDelegate<DRAVALINUserZidAvailableEvent> onZid = e => oZids.Add(e);
			ZEventSystem.AddListener(onZid);
			try
			{
				oSdk.ConnectFacebook();
				// Zid events that are not Facebook ones are collected too; the wait ends at the
				// first Facebook one.
				RunUntil(() => oZids.Exists(e => e.IsFBZid));
			}
			finally
			{
				ZEventSystem.RemoveListener(onZid);
			}

			Assert.True(ZFacebook.IsLoggedIn);
			DRAVALINUserZidAvailableEvent oFacebookZid = oZids.Find(e => e.IsFBZid);
			Assert.NotNull(oFacebookZid);
			Assert.Equal(oFacebookZid.UserZid, dravalinUtils.getZid(ZFacebook.UserId, false));
		}

		[Fact]
		public void FriendsHighScoresComeBackFromTheFriendsServerAfterAScoreIsPosted()
		{
			StartSdk();
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ZGameServer"));
			string sPid = zdkinit.GetPid();

			// The first call posts scores for levels 0, 1 and 2 with an empty pid list. The second
			// reads scores for this player's pid and an unknown one. Only the read is waited on,
			// yet both must finish without error.
			ZGameServer.ZOperation oPost = ZGameServer.GetFriendsHighScores(new ArrayList(), 3, new ArrayList { 1200, 0, 3400 });
			ZGameServer.ZOperation oRead = ZGameServer.GetFriendsHighScores(new ArrayList { sPid, "unknown-pid" }, 3, null);
			RunUntil(() => oRead.IsDone);

			Assert.Null(oPost.Error);
			Assert.Null(oRead.Error);
			ArrayList oLevels = (ArrayList)((Hashtable)oRead.Result)["HighScores"];
			// Level 1's score of 0 is left out, so two levels come back: [level 0, level 2]. Index
			// 1 is therefore Level 2.0, holding the 3400, and the unknown pid adds no score.
			// Numbers come back as doubles.
			Assert.Equal(2, oLevels.Count);
			Hashtable oLevel2 = (Hashtable)oLevels[1];
			Assert.Equal(2.0, oLevel2["Level"]);
			Hashtable oScore = (Hashtable)Assert.Single((ArrayList)oLevel2["Scores"]);
			Assert.Equal(sPid, oScore["Pid"]);
			Assert.Equal(3400.0, oScore["Score"]);
		}

		// From the game's start: a Facebook login brings the friends Facebook holds, the friends
		// server gives their progress, and each friend with some shows on the node of the last level
		// they completed.
		[Fact]
		public void AFacebookLoginPutsTheFriendsOnTheMapAtTheirLastCompletedLevels()
		{
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(Application.persistentDataPath);
			RunUntil(() => dravalinUtils.IsOnline);

			zdkinit.instance.ConnectFacebook();
			List<SyncResultEvent> oSyncs = new List<SyncResultEvent>();
			ZEventSystem.EventDelegate<SyncResultEvent> onSync = e => oSyncs.Add(e);
			ZEventSystem.AddListener(onSync);
			// Waits for the first sync result after the connect, then drops the listener.
			RunUntil(() => oSyncs.Count > 0);
			ZEventSystem.RemoveListener(onSync);

			// Ben is on node 1 and Ana on node 2. Chloe, the third Facebook friend, is expected on
			// no node.
			Assert.Equal(new Dictionary<int, string> { { 1, "Ben" }, { 2, "Ana" } }, FriendsOnTheMap());
			Assert.True(zCurrentUser.instance.isLoggedIn());
		}

		// The name of the friend each map node shows, by the node's level index.
		static Dictionary<int, string> FriendsOnTheMap()
		{
			Dictionary<int, string> oShown = new Dictionary<int, string>();
			// Only active MapNodes under root objects count, and a node counts only while its
			// friend icon is active in the hierarchy. A later node with the same level index would
			// overwrite an earlier one.
			foreach (GameObject oRoot in EngineLoop.RootObjects())
			{
				foreach (MapNode oNode in oRoot.GetComponentsInChildren<MapNode>(false))
				{
					UIFacebookFriend oFriend = oNode.GetComponent<UIFacebookFriend>();
					if (oFriend.icon.gameObject.activeInHierarchy)
					{
						oShown[oNode.levelIndex] = oFriend.m_NameLabel.text;
					}
				}
			}
			return oShown;
		}

		// Starts the game on the data folder and runs frames until it shows the map, logged in to the
		// back ends.
		static void StartGame(string sFolder)
		{
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(sFolder);
			// Waits until the SDK is online, the Parse user is logged in, no sync is running and
			// the map exists.
			RunUntil(() => dravalinUtils.IsOnline && CParseWrapper.IsLoggedIn && !Sync.isSyncing && Map.Get != null);
		}

		// Presses the map's connect button, as typed in the player; true if it was there.
		static bool ClickConnect()
		{
			StringWriter oOutput = new StringWriter();
			Player.Host.Execute("click connect", oOutput);
			RunUntil(() => zCurrentUser.instance.isLoggedIn() && global::Game.Get.gameState == global::Game.eStates.map && Map.Get != null && !Sync.isSyncing);
			// The wait runs whether or not the click happened. Only the "clicked" prefix of the
			// output tells the two cases apart.
			return oOutput.ToString().StartsWith("clicked");
		}

		[Fact]
		public void TheMapsConnectButtonLogsThePlayerInAndGoes()
		{
			StartGame(Application.persistentDataPath);
			Assert.False(zCurrentUser.instance.isLoggedIn());

			Assert.True(ClickConnect());

			Assert.True(zCurrentUser.instance.isLoggedIn());
			Assert.Equal(ZFacebook.UserId, zCurrentUser.instance.getString(zUser.data.FacebookId));
			// Once the player is logged in, the connect button is no longer there to press.
			Assert.False(ClickConnect());
		}

		// The next start on the same data folder logs the kept Facebook login in again at once (in
		// frames, before the login monitor's next pass): the friends are back on the map.
		[Fact]
		public void TheNextStartAfterAFacebookLoginShowsTheFriendsOnTheMapAgain()
		{
			StartGame(Application.persistentDataPath);
			ClickConnect();

			StartGame(Application.persistentDataPath);
			UserWorld.RunUntil(() => FriendsOnTheMap().Count > 0);

			Assert.Equal(new Dictionary<int, string> { { 1, "Ben" }, { 2, "Ana" } }, FriendsOnTheMap());
		}

		// A second device is a new data folder beside the first one's server files.
		static string SecondDevice(string sFirst)
		{
			string sSecond = sFirst + "-second";
			Directory.CreateDirectory(sSecond);
			foreach (string sServer in new[] { "Facebook", "ParseBackend", "WellezoBackend" })
			{
				// Symbolic links make both folders use the same server files while each device
				// keeps its own local data.
				Directory.CreateSymbolicLink(Path.Combine(sSecond, sServer), Path.Combine(sFirst, sServer));
			}
			return sSecond;
		}

		[Fact]
		public void ASecondDeviceLoggedInToTheSameFacebookUserGetsTheFirstDevicesCoinsAndProgress()
		{
			string sFirst = Application.persistentDataPath;
			StartGame(sFirst);
			ClickConnect();
			// Level 0 is recorded with two stars, as the star check at the end reads back.
			global::Game.Get.progressTracking.RecordResult(0, 2, 3200);
			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Coins, 40, false);
			// Waits until the user has no unsent changes and no Parse work is pending, so the
			// server holds the coins and stars before the second device starts.
			RunUntil(() => !CParseWrapper.User.HasChanges && !CParseWrapper.instance.hasPendingWork);

			StartGame(SecondDevice(sFirst));
			// Before connecting, the second device has no stars on level 0. Both the 40 coins and
			// the two stars arrive through the connect.
			Assert.Equal(0, global::Game.Get.progressTracking.GetLevel(0).progress.stars);
			ClickConnect();

			int nCoins;
			Assert.True(CParseWrapper.User.TryGetInt("Coins", out nCoins));
			Assert.Equal(40, nCoins);
			Assert.Equal(2, global::Game.Get.progressTracking.GetLevel(0).progress.stars);
		}

		// A plain restart of the first device sends up its whole server copy, merged with the server's:
		// the linked device's login then brings the map reward's hammers and its collected flag.
		[Fact]
		public void ARestartKeepsTheWholeServerCopyForTheLinkedDevicesLogin()
		{
			string sFirst = Application.persistentDataPath;
			StartGame(sFirst);
			ClickConnect();
			global::Game.Get.progressTracking.RecordResult(0, 3, 7000);
			StartGame(sFirst);
			// The restart after a three-star level brings up a popup whose gift is then collected.
			// The next restart and its wait push the result up before the second device logs in.
			RunUntil(() => UIGlobal.instance.topPopup() != null);
			EngineLoop.Step(60);
			Assert.True(Player.Host.Click("gift_collect"));
			RunUntil(() => !CParseWrapper.User.HasChanges && !CParseWrapper.instance.hasPendingWork);
			StartGame(sFirst);
			RunUntil(() => !CParseWrapper.User.HasChanges && !CParseWrapper.instance.hasPendingWork);

			StartGame(SecondDevice(sFirst));
			ClickConnect();
			EngineLoop.Step(60);

			Assert.Equal(2, PowerupInventoryEvent.instance.getInv(zFriendFlixUser.GiftTypes.Hammer, false).count);
			Assert.True(MapRewards.instance.m_LevelRewards[0].isCollected());
			// The reward is already collected, so the linked device is offered no gift popup
			// again.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIGiftPresent>());
		}

		[Fact]
		public void AGiftSentToAFriendSendsItsPush()
		{
			StartGame(Application.persistentDataPath);
			ClickConnect();
			string sFriend = (string)Friends()[0]["id"];

			PuzzleSharingManager.BuildPuzzleHelpCompleted(3).SendRequestThroughMessages(new List<string> { sFriend }, null);
			// The push is sent asynchronously, so frames run until the Parse server lists one.
			RunUntil(() => ParseBackend.ParseServer.current.List("pushes").Count > 0);

			Dictionary<string, object> oPush = (Dictionary<string, object>)Assert.Single(ParseBackend.ParseServer.current.List("pushes"));
			Assert.Equal(new List<object> { sFriend }, oPush["FacebookIDs"]);
			Assert.Equal("BeatPuzzle", oPush["GiftType"]);
			Assert.Equal("Send", oPush["Mode"]);
		}

		[Fact]
		public void GooglePlayGamesSignsInAndKeepsTheBestScore()
		{
			ZGooglePlayGamesPlatform oPlatform = new ZGooglePlayGamesPlatform();
			bool bSilent = true;
			// A first Authenticate call, given true as its second argument, reports false. A plain
			// call then signs the user in.
			oPlatform.localUser.Authenticate(b => bSilent = b, true);
			Assert.False(bSilent);

			bool bSignedIn = false;
			oPlatform.localUser.Authenticate(b => bSignedIn = b);
			Assert.True(bSignedIn);
			Assert.True(oPlatform.localUser.authenticated);

			oPlatform.ReportScore(5000, "high_score", null);
			oPlatform.ReportScore(4200, "high_score", null);
			oPlatform.ReportProgress("first_win", 100, null);
			// After reporting 5000 and then 4200, the backend keeps the best score, 5000.
			Assert.Equal(5000, GooglePlayGamesBackend.PlayGamesServer.instance.GetBestScore("high_score"));
			Assert.Equal(100, GooglePlayGamesBackend.PlayGamesServer.instance.GetAchievementProgress("first_win"));
		}
	}
}
