using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Characters as the game runs them: the host starts Game, which builds its head and body pools
	// from its data; the chef, the customers and the cutscenes come from the character data.
	[Collection("Engine")]
	public class CharacterTests
	{
		static string StartGame(string folder = null)
		{
			if (folder == null)
			{
				folder = Path.Combine(Path.GetTempPath(), "chars-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
			}
			// A new run: no user of an earlier run is still loaded.
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(folder);
			ObstacleRound.Step(() => global::Game.Get != null && global::Game.Get.gameState == global::Game.eStates.map, 600);
			return folder;
		}

		// A first run: a new data folder, whose start plays the intro.
		static string StartFirstRun()
		{
			string folder = Path.Combine(Path.GetTempPath(), "chars-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			zUserManager.Reset();
			Player.Host.Start(folder);
			return folder;
		}

		static List<T> Record<T>() where T : ZGameEvent
		{
			List<T> seen = new List<T>();
			ZEventSystem.AddListener<T>(e => seen.Add(e));
			return seen;
		}

		[Fact]
		public void TheChefPlaysTheRequestedAnimationAndPutsItsPropOnTheCounter()
		{
			StartGame();
			GameObject restaurant = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/Restaurant"));
			EngineLoop.Step(2);
			Chef chef = restaurant.GetComponentInChildren<ChefBuilder>().chef;
			Assert.NotNull(chef.headBase);

			ZEventSystem.Raise(new ChefRequestAnimEvent(Chef.eParams.PlaceDoggyBag, Resources.Load<GameObject>("Characters/Props/pf_doggy_bag")));
			EngineLoop.Step(2);

			Animator animator = chef.GetAnimator();
			Assert.True(animator.GetBool("PlaceDoggyBag"));
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("PlaceDoggyBag"));
			Assert.Equal(1, CounterProps.get.Count);
		}

		[Fact]
		public void TheHeadPoolHandsOutAHeadAndTakesItBackForTheNextBody()
		{
			StartGame();
			HeadPool pool = global::Game.Get.headPool;
			Transform anchor = new GameObject("Anchor").transform;
			Actor body = global::Game.Get.bodyPool.GetBody(anchor);
			HeadBase head = body.headBase;
			Assert.NotNull(head);
			Assert.Same(body.GetAnchor(Body.Attachment.joints.neck_joint), head.transform.parent);
			Assert.Equal(1, pool.inuse);

			body.RemoveHead();
			Assert.Null(body.headBase);
			Assert.False(head.gameObject.activeSelf);
			Assert.Equal(0, pool.inuse);

			// A returned head is handed out again before a new one is built for its prefab.
			HeadBase again = null;
			for (int i = 0; i < 20 && again != head; i++)
			{
				again = pool.GetHead(head.m_Type, null, HeadUse.defaultUse, true);
				if (again != head)
				{
					pool.ReturnHead(again);
				}
			}
			Assert.Same(head, again);
			Assert.True(head.gameObject.activeSelf);
		}

		[Fact]
		public void AHeadReturnedTwiceIsHandedOutOnce()
		{
			StartGame();
			HeadPool pool = global::Game.Get.headPool;
			// The player's head is always built from the base head.
			HeadBase head = pool.GetHeadUser();
			pool.ReturnHead(head);
			pool.ReturnHead(head);

			Assert.NotSame(pool.GetHeadUser(), pool.GetHeadUser());
			Assert.Equal(2, pool.inuse);
		}

		[Fact]
		public void WinningTheChaptersLastLevelPlaysItsCutsceneBeforeTheMap()
		{
			// A player who has won levels 1 and 2 comes back and plays level 3, the chapter's last.
			string folder = StartGame();
			global::Game.Get.progressTracking.RecordResult(0, 1, 100);
			global::Game.Get.progressTracking.RecordResult(1, 1, 100);
			StartGame(folder);
			global::Game game = global::Game.Get;
			Assert.True(Player.Host.Execute("click play", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Assert.Equal(2, game.selectedLevelIndex);
			List<GameStateEvent> states = Record<GameStateEvent>();
			List<AnimatorEvent> steps = Record<AnimatorEvent>();

			// Level 3 asks for three eggs: the eggs the baskets take are counted, and the round sees
			// its goal met.
			Puzzle puzzle = Puzzle.get;
			Collectible eggs = puzzle.puzzleLevelData.collectibleManager.collectible;
			Assert.Equal(3, eggs.Collect(Collectible.SpecialCaseCollectible.Dropper, 3));
			puzzle.CheckRoundOver();
			ObstacleRound.Step(() => game.gameState == global::Game.eStates.outro_cutscene, 600);
			Assert.NotNull(GameObject.Find("Chapter1End/Scene/Chef"));
			// The scene stops at the sous chef's photo booth, whose guest head becomes the sous chef's face.
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			Assert.True(Player.Host.Execute("click premade", TextWriter.Null));
			Assert.True(Player.Host.Execute("click head_chosen", TextWriter.Null));
			// It freezes on its share screen, its sous chef in the chosen face: the Facebook share logs in, posts the scene's photo and moves on.
			ObstacleRound.Step(() => UnityEngine.Object.FindObjectOfType<UIShare>() != null, (int)(8f / EngineLoop.FrameTime));
			Assert.Same(CharacterRes.GetCharacterUser(CharacterType.SousChef), GameObject.Find("ShareScene(Clone)/SousChef/HeadAnchor").GetComponentInChildren<HeadBase>().m_User);
			Assert.NotNull(GameObject.Find("ShareScene(Clone)/SousChef/HeadAnchor/pf_head_base(Clone)/accessories_point/pf_hat_souschef(Clone)"));
			Assert.True(Player.Host.Execute("click share_facebook", TextWriter.Null));
			ObstacleRound.Step(() => game.gameState == global::Game.eStates.map && Map.Get != null, 600);

			Hashtable facebook = (Hashtable)ZMiniJSON.Decode(File.ReadAllText(Path.Combine(folder, "Facebook", "state.json")), ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt);
			Hashtable post = (Hashtable)Assert.Single((ArrayList)facebook["posts"]);
			Assert.Equal("My sous chef and I just finished our first orders! Come cook with us!", post["message"]);
			Assert.True((int)post["width"] > 0);
			Assert.Equal(new[] { global::Game.eStates.outro_cutscene, global::Game.eStates.map }, states.ConvertAll(e => e.state).ToArray());
			Assert.Equal(new[] { "ChefEnters", "CutsceneToPhotoBooth", "SousChefWaves", "FreezeFrame" }, steps.FindAll(e => e.gameObject.name == "Scene").ConvertAll(e => e.animatorEvent).ToArray());
			Assert.False(LevelCutscenes.Get.HasQueuedCutscene());
			// The moves left, turned into points, earn all three stars.
			Assert.Equal(3, game.progressTracking.GetLevel(2).progress.stars);

			// The next round's second customer is the sous chef, wearing the guest head chosen for it.
			List<CustomerEnterEvent> entered = Record<CustomerEnterEvent>();
			Assert.True(Player.Host.Execute("click play", TextWriter.Null));
			ObstacleRound.Step(() => entered.Count == 2, 1200);
			HeadBase head = GameObject.Find("Puzzle/Environment/Customers/pf_body_souschef(Clone)").GetComponent<Actor>().headBase;
			Assert.Same(CharacterRes.GetCharacterUser(CharacterType.SousChef), head.m_User);
			Assert.Equal("Guest01", head.m_User.getString("GuestHeadName", "none", UserDataStore.LocalAndServer));
		}

		[Fact]
		public void TheRivalsSceneBeforeTheBossLevelTakesItsFaceAndUnlocksTheRivalPhotoAchievement()
		{
			// A player signed in to Google Play who has won chapter 2 up to its boss level.
			string folder = StartGame();
			for (int i = 0; i < 10; i++)
			{
				global::Game.Get.progressTracking.RecordResult(i, 1, 100);
			}
			StartGame(folder);
			GameMetaPlatform.instance.AttemptAutoAuthenticate();
			// The boss level's node is marked: its scene unlocks the rival.
			Assert.NotNull(Map.Get.GetNode(10).m_IconParent.Find("CharacterUnlock(Clone)"));

			Assert.True(Player.Host.Execute("click play", TextWriter.Null));
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			Assert.Equal(global::Game.eStates.intro_cutscene, global::Game.Get.gameState);
			Assert.True(Player.Host.Execute("click photo", TextWriter.Null));
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.puzzle && Puzzle.get != null && Puzzle.get.roundStarted, (int)(8f / EngineLoop.FrameTime));

			Assert.Equal(100, GooglePlayGamesBackend.PlayGamesServer.instance.GetAchievementProgress("RivalPhoto"));
			// The boss's restaurant shows the rival with the photo face.
			HeadBase head = UnityEngine.Object.FindObjectOfType<BossRestaurant>().GetComponentInChildren<Actor>().headBase;
			Assert.Same(CharacterRes.GetCharacterUser(CharacterType.Rival), head.m_User);
			Assert.Equal("0,0,1,1", head.m_User.getString("HeadTextureCoordinates", "none", UserDataStore.LocalAndServer));
		}

		[Fact]
		public void AFacebookFriendChosenInTheIntrosBoothIsTheChefsFaceInLevelOneAndAfterARestart()
		{
			string folder = StartFirstRun();
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			ChooseFirstFacebookFriend();
			string sFriend = zFriendFlixFriendDataManager.instance.friends[0].localID;
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.puzzle && Puzzle.get != null, 600);
			Assert.Equal(sFriend, global::Environment.get.GetComponentInChildren<ChefBuilder>().chef.headBase.m_User.localID);

			StartGame(folder);
			Assert.True(Player.Host.Execute("click map point", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && global::Environment.get != null, 600);
			Assert.Equal(sFriend, global::Environment.get.GetComponentInChildren<ChefBuilder>().chef.headBase.m_User.localID);
		}

		// The booth's Facebook choice: the Facebook login, then the friends' list: the first friend is chosen.
		static void ChooseFirstFacebookFriend()
		{
			Assert.True(Player.Host.Execute("click facebook", TextWriter.Null));
			bool bChosen = false;
			ObstacleRound.Step(() => bChosen = bChosen || Player.Host.Click("friend_chosen"), 1200);
		}

		[Fact]
		public void AFacebookFriendWhoPlaysACharacterIsAskedBeforePlayingAnother()
		{
			// The first friend, Ana, plays the chef from the intro's booth.
			string folder = StartFirstRun();
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			ChooseFirstFacebookFriend();
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.puzzle, 600);
			string sAna = zFriendFlixFriendDataManager.instance.friends[0].localID;
			string sBen = zFriendFlixFriendDataManager.instance.friends[1].localID;
			global::Game.Get.progressTracking.RecordResult(0, 1, 100);
			global::Game.Get.progressTracking.RecordResult(1, 1, 100);
			StartGame(folder);
			HeadPool pool = global::Game.Get.headPool;

			// Level 3's win plays Chapter1End, whose booth takes Ana again for the sous chef: the
			// question comes; its cancel brings the friend list back, where Ben is chosen.
			Assert.True(Player.Host.Execute("click play", TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Puzzle.get.puzzleLevelData.collectibleManager.collectible.Collect(Collectible.SpecialCaseCollectible.Dropper, 3);
			Puzzle.get.CheckRoundOver();
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			ChooseFirstFacebookFriend();
			Assert.Equal(Localization.Get("#Overwrite_Facebook_Friend_Chef"), GameObject.Find("OverwriteFacebookDialog(Clone)/Question").GetComponent<UILabel>().text);
			Assert.True(Player.Host.Execute("click cancel", TextWriter.Null));
			GameFlowTests.Tap(GameObject.Find("ChooseFacebookPhoto(Clone)/Friends/Friend1"));
			Assert.Equal(sBen, pool.GetCutsceneCharacterUser(CharacterType.SousChef).localID);
			Assert.Equal(sAna, pool.GetCutsceneCharacterUser(CharacterType.Chef).localID);

			// The rival's booth before the boss level takes Ana too: overwritten, the chef goes back
			// to the player's own face, also after a restart.
			for (int i = 2; i < 10; i++)
			{
				global::Game.Get.progressTracking.RecordResult(i, 1, 100);
			}
			StartGame(folder);
			Assert.True(Player.Host.Execute("click play", TextWriter.Null));
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			ChooseFirstFacebookFriend();
			Assert.True(Player.Host.Execute("click overwrite", TextWriter.Null));
			StartGame(folder);
			Assert.Same(zCurrentUser.instance, global::Game.Get.headPool.GetHeadUser().m_User);
			Assert.Equal(sAna, global::Game.Get.headPool.GetCharacterHead(CharacterType.Rival).m_User.localID);
			Assert.Equal(sBen, global::Game.Get.headPool.GetCharacterHead(CharacterType.SousChef).m_User.localID);
		}

		[Fact]
		public void ACustomerEntersForTheRoundsOrderAndIsServedWhenItIsFilled()
		{
			StartGame();
			List<CustomerEnterEvent> entered = Record<CustomerEnterEvent>();
			List<CustomerServedEvent> served = Record<CustomerServedEvent>();
			CustomLevelInfo levelInfo = new CustomLevelInfo();
			levelInfo.levelPath = "Levels/Test/Customers";
			PuzzleContext ctx = new PuzzleContext();
			ctx.activeCustomLevelInfo = levelInfo;
			ctx.customLevelProgress = new List<LevelProgress> { new LevelProgress() };
			global::Game.Get.RequestPuzzleState(ctx);
			// The round's restaurant cast stands in the puzzle scene's set.
			ObstacleRound.Step(() => global::Environment.get != null, 600);

			ObstacleRound.Step(() => entered.Count > 0, 1200);
			Actor customer = global::Environment.get.m_CustomerAnchor.GetComponentInChildren<Actor>();
			Assert.NotNull(customer.headBase);
			Assert.Equal("Customer", customer.GetAnimator().runtimeAnimatorController.name);
			ObstacleRound.Step(() => customer.GetAnimator().GetCurrentAnimatorStateInfo(0).IsName("Order"), (int)(5f / EngineLoop.FrameTime));
			Assert.Empty(served);

			// The board's destroyed pieces fill the first order; its customer is served and the
			// second one comes to the counter.
			Collectible order = Puzzle.get.puzzleLevelData.collectibleManager.collectible;
			PuzzlePiece piece = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Puzzle/Pieces/Piece1")).GetComponent<PuzzlePiece>();
			for (int i = 0; i < 3; i++)
			{
				ZEventSystem.Raise(new PuzzlePieceDestroyed(piece, PuzzlePieceDestroyed.types.normal));
			}
			ObstacleRound.Step(() => served.Count > 0, 600);
			Assert.True(customer.GetAnimator().GetBool("Exit"));
			Assert.Equal(3, order.left);
			Assert.Equal(2, entered.Count);
		}

		[Fact]
		public void AFirstRunPlaysTheIntroWhoseGuestHeadLeadsOnToLevelOneAndASecondStartGoesToTheMap()
		{
			string folder = StartFirstRun();
			List<AnimatorEvent> steps = Record<AnimatorEvent>();
			ObstacleRound.Step(() => GameObject.Find("PhotoBooth(Clone)") != null, 600);
			global::Game game = global::Game.Get;
			Assert.Equal(global::Game.eStates.intro, game.gameState);

			// A guest head instead of a photo: the scene runs on to its end, then level 1's round.
			Assert.True(Player.Host.Execute("click premade", TextWriter.Null));
			Assert.True(Player.Host.Execute("click head_chosen", TextWriter.Null));
			ObstacleRound.Step(() => game.gameState == global::Game.eStates.puzzle && Puzzle.get != null, 600);
			Assert.Equal(new[] { "CutsceneToPhotoBooth", "CutsceneEnd" }, steps.FindAll(e => e.gameObject.name == "Scene").ConvertAll(e => e.animatorEvent).ToArray());
			Assert.Equal("Guest01", zCurrentUser.instance.getString("GuestHeadName", "none", UserDataStore.LocalAndServer));
			Assert.Equal(0, game.selectedLevelIndex);
			Assert.True(LocalSaveData.getBool("GameIntroPlayed"));
			// A player who never signed in to Google Play got the sign-in.
			Assert.True(GooglePlayGamesBackend.PlayGamesServer.instance.signedIn);

			zUserManager.Reset();
			Player.Host.Start(folder);
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.map, 600);
		}

		[Fact]
		public void AmbientCustomersKeepComingAfterTheRareCustomerHasPassed()
		{
			// A new session, in which the rare customer may come once; this round's actor manager
			// tries him after the first match, for sure. Level 3's eggs keep the round going.
			typeof(ActorManager).GetField("m_bRareEventTriggeredThisSession", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			Puzzle puzzle = ObstacleRound.StartMain(2);
			ActorManager actors = global::Environment.get.GetComponent<ActorManager>();
			actors.m_RareEventPieceCountBeforeCheck = 0;
			actors.m_RareEventPercentage = 1f;
			List<AnimatorEvent> steps = Record<AnimatorEvent>();
			List<CustomerEnterEvent> entered = Record<CustomerEnterEvent>();
			ObstacleRound.Move(ObstacleRound.FindMove(bs => true));

			ObstacleRound.Step(() => steps.Exists(e => e.animatorEvent == "HamburglarFinished"), (int)(15f / EngineLoop.FrameTime));
			Assert.NotNull(GameObject.Find("Puzzle/Environment/Customers/pf_hamburglar(Clone)"));
			int nBefore = entered.Count;
			ObstacleRound.Step(() => entered.Count > nBefore, (int)(10f / EngineLoop.FrameTime));
			Assert.True(puzzle.roundStarted && !puzzle.isRoundOver);
		}
	}
}
