using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The program's start and the flow map -> puzzle -> map, through Game as the host starts it.
	[Collection("Engine")]
	public class GameFlowTests
	{
		static void StartGame()
		{
			EngineLoop.Reset();
			string folder = Path.Combine(Path.GetTempPath(), "gameflow-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Application.persistentDataPath = folder;
			// A new run: no user of an earlier test is still loaded.
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(folder);
			EngineLoop.Step(5);
		}

		static bool IsLocked(int nLevel)
		{
			PuzzleLevel.CollectibleRequirement.CTypes type;
			bool bLocked;
			int nStars;
			Map.Get.MapNodeProgressCallback(nLevel, out type, out bLocked, out nStars);
			return bLocked;
		}

		// Clicks level 1 on the map and waits for its round to start.
		static Puzzle EnterLevelOne()
		{
			StartGame();
			Assert.True(Player.Host.Execute("click map point", System.IO.TextWriter.Null));
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			return Puzzle.get;
		}

		[Fact]
		public void APlayerPastTheIntroStartsOnTheMapWithLevelOneUnlocked()
		{
			StartGame();

			global::Game game = global::Game.Get;
			Assert.NotNull(game);
			Assert.Equal(global::Game.eStates.map, game.gameState);
			Assert.NotNull(GameObject.Find("ZProcessor"));
			Assert.True(Map.Get != null);
			Assert.False(IsLocked(0));
			Assert.True(IsLocked(1));
			Assert.Equal(3, Map.Get.GetNode(2).levelIndex + 1);
			Assert.True(Camera.main != null && Camera.main.orthographic);
			// The start logs in through the company back end and the Parse back end.
			ObstacleRound.Step(() => zdkinit.instance.servicesAvailable && zdkinit.GetSession() != null && CParseWrapper.IsLoggedIn, 600);
		}

		[Fact]
		public void PickingLevelOneOnTheMapEntersThePuzzleWithIt()
		{
			Puzzle puzzle = EnterLevelOne();

			global::Game game = global::Game.Get;
			Assert.Equal(global::Game.eStates.puzzle, game.gameState);
			Assert.Equal(0, game.selectedLevelIndex);
			Assert.Null(game.puzzleContext);
			Assert.True(game.puzzleRoundInProgress);
			Assert.True(Map.Get == null);
			Assert.Same(Resources.Load<PuzzleLevel>(game.puzzleLevelGame.CalcPuzzleLevelPath(0)), puzzle.puzzleLevelData.puzzleLevel);
		}

		// Enters level 1, wins it and waits for the map.
		static global::Game WinLevelOne()
		{
			Puzzle puzzle = EnterLevelOne();
			global::Game game = global::Game.Get;

			// The score handler's credit for matches reaches the first star; the round sees its goal met.
			puzzle.progressEvent.AdjustScore(puzzle.puzzleLevelData.puzzleLevel.m_StarScores[0]);
			puzzle.CheckRoundOver();
			ObstacleRound.Step(() => game.gameState == global::Game.eStates.map && Map.Get != null, 600);
			return game;
		}

		// The player's tap on a node's button, at the point its tree prints.
		static void TapNode(int nNode)
		{
			Tap(Map.Get.GetNode(nNode).m_ButtonZ.gameObject);
		}

		internal static void Tap(GameObject button)
		{
			Vector3 v = UICamera.FindCameraFor(button).WorldToScreenPoint(button.transform.position);
			Player.Host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0:0} {1:0}", v.x, v.y), TextWriter.Null);
		}

		[Fact]
		public void AWonRoundRecordsItsStarsAndOpensLevelTwoOnTheMap()
		{
			global::Game game = WinLevelOne();

			Assert.False(game.puzzleRoundInProgress);
			// Its 20 moves left, turned into points, make up the other two stars.
			Assert.Equal(3, game.progressTracking.GetLevel(0).progress.stars);
			Assert.False(IsLocked(1));
			Assert.True(IsLocked(2));
			// The map opens on the level just unlocked.
			Assert.Equal(1, game.selectedLevelIndex);
		}

		[Fact]
		public void AfterLevelOneIsWonATapOnNodeTwoEntersLevelTwoAndALockedNodeTakesNoTap()
		{
			global::Game game = WinLevelOne();
			Map map = Map.Get;

			// Nodes count from 0: level 3's node is locked.
			TapNode(2);
			EngineLoop.Step(30);
			Assert.Equal(global::Game.eStates.map, game.gameState);
			Assert.Same(map, Map.Get);
			Assert.Equal(1, game.selectedLevelIndex);

			TapNode(1);
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Assert.Equal(1, game.selectedLevelIndex);
		}

		// The map chest's gift left up on the map goes with the map, given, so it holds no press of the
		// event map (which takes none while a popup is up).
		[Fact]
		public void AGiftLeftUpOnTheMapIsGivenAsTheMapGoesAndTheEventMapShowsItsOwnPopup()
		{
			WinLevelOne();
			ObstacleRound.Step(() => UIGlobal.instance.topPopup() != null && UIGlobal.instance.topPopup().GetComponent<UIGiftPresent>() != null, 120);
			// The popup holds input while it opens.
			EngineLoop.Step(60);

			Assert.True(Player.Host.Click("gameevent"));
			ObstacleRound.Step(() => UIGlobal.instance.topPopup() != null && UIGlobal.instance.topPopup().name == "StreakInfoPopup(Clone)", 600);
			Assert.True(MapRewards.instance.m_LevelRewards[0].isCollected());
		}

		[Fact]
		public void AfterLevelThreeTheMapShowsLevelFourAndASwipeScrollsToChapterTwosLastLevel()
		{
			StartGame();
			global::Game game = global::Game.Get;
			for (int i = 0; i < 3; i++)
			{
				game.progressTracking.RecordResult(i, 1, 100);
			}
			// The map is built again, as after a round.
			Map old = Map.Get;
			game.ReloadRequested = true;
			ObstacleRound.Step(() => Map.Get != null && Map.Get != old, 600);
			EngineLoop.Step(5);
			System.Func<int, bool> onScreen = n =>
			{
				GameObject button = Map.Get.GetNode(n).m_ButtonZ.gameObject;
				Vector3 v = UICamera.FindCameraFor(button).WorldToScreenPoint(button.transform.position);
				return v.y >= 0 && v.y <= Screen.height;
			};
			Assert.True(onScreen(3));
			Assert.False(onScreen(11));

			// The map's reward (chapter 1's stars) is collected first: its popup holds the map still.
			Player.Host.Execute("click gift_collect", TextWriter.Null);
			EngineLoop.Step(60);
			Player.Host.Execute("click gift_close", TextWriter.Null);
			EngineLoop.Step(60);

			for (int i = 0; i < 3; i++)
			{
				Player.Host.Execute("swipe 320 800 320 200", TextWriter.Null);
				EngineLoop.Step(120);
			}
			Assert.True(onScreen(11));
		}

		// The map's HUD is drawn by the UI camera: the map scrolls under it and its play button keeps its point.
		[Fact]
		public void AfterTheMapScrollsATapOnTheHUDsPlayPointEntersTheFurthestLevel()
		{
			StartGame();
			GameObject play = Map.Get.m_pMapHUDComponent.transform.Find("Play").gameObject;
			System.Func<Vector3> point = () => UICamera.FindCameraFor(play).WorldToScreenPoint(play.transform.position);
			Vector3 vPoint = point();
			Vector3 vCamera = Camera.main.transform.position;
			Player.Host.Execute("swipe 320 800 320 200", TextWriter.Null);
			EngineLoop.Step(120);
			Assert.NotEqual(vCamera, Camera.main.transform.position);
			Assert.Equal(vPoint, point());

			Tap(play);
			ObstacleRound.Step(() => Puzzle.get != null && Puzzle.get.roundStarted, 600);
			Assert.Equal(0, global::Game.Get.selectedLevelIndex);
		}

		[Fact]
		public void AGivenUpRoundCostsALifeAndLeavesLevelTwoLocked()
		{
			Puzzle puzzle = EnterLevelOne();
			global::Game game = global::Game.Get;
			int nLives = game.progressTracking.life.lives;

			puzzle.QuitRound();
			ObstacleRound.Step(() => game.gameState == global::Game.eStates.map && Map.Get != null, 600);

			Assert.Equal(nLives - 1, game.progressTracking.life.lives);
			Assert.Equal(0, game.progressTracking.GetLevel(0).progress.stars);
			Assert.True(IsLocked(1));
		}

		[Fact]
		public void AnOutroCutsceneThatCantLoadIsSkippedOnTheWayToTheMap()
		{
			StartGame();
			global::Game game = global::Game.Get;
			game.SetSelected(LevelInfo.GetLevelInfo(0));
			game.RequestPuzzleState(null);
			EngineLoop.Step(5);

			LevelCutscenes.Get.EnqueueCutscene("Cutscenes/NoSuchCutscene", global::Game.eStates.map);
			Assert.Equal(global::Game.eStates.outro_cutscene, game.CalcPostPuzzleState());
			game.Next();
			EngineLoop.Step(5);

			Assert.Equal(global::Game.eStates.map, game.gameState);
			Assert.False(LevelCutscenes.Get.HasQueuedCutscene());
		}

		[Fact]
		public void LevelInfoAnswersALevelsChapterAndPlace()
		{
			EngineLoop.Reset();
			PuzzleLevelGame levels = Resources.Load<PuzzleLevelGame>("Levels/PuzzleLevelGame");
			// A second chapter of two levels ending in a viral gate.
			PuzzleLevelGame game = ScriptableObject.CreateInstance<PuzzleLevelGame>();
			PuzzleLevelSet second = new PuzzleLevelSet(levels.m_Chapters[0]);
			second.m_Puzzles = new List<string> { "Levels/Chapter1/Level_001", "Levels/Chapter1/Level_002" };
			second.m_Quests = new List<string> { "Levels/Chapter1/Level_003" };
			game.m_Chapters = new List<PuzzleLevelSet> { levels.m_Chapters[0], second };

			LevelInfo info = LevelInfo.GetLevelInfo(game, 4);
			Assert.Equal(1, info.levelSetIndex);
			Assert.Equal(1, info.levelIndexWithinSet);
			Assert.Equal(5, info.level);
			Assert.True(info.isLastLevelOfChapter);
			Assert.True(info.hasQuests);
			Assert.Equal("Levels/Chapter1/Level_002", info.levelPath);
			Assert.Equal(0, LevelInfo.GetLevelInfo(game, 3).levelIndexWithinSet);
			Assert.Null(LevelInfo.GetLevelInfo(game, 5));

			// Nodes: three levels, then two levels and the gate, which stands for the chapter's last.
			Assert.True(game.IsNodeViralGate(5));
			Assert.False(game.IsNodeViralGate(4));
			Assert.Equal(4, game.GetNodeLevelIndex(5));
			Assert.Equal(3, game.GetNodeLevelIndex(3));
			Assert.Equal(5, game.GetLevelNodeIndex(4, true));
			Assert.Equal(3, game.GetChapterFirstLevelIndex(1));
		}
	}
}
