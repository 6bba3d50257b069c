using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MatchThree;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// The round as the game plays it: level 1 from the start, and the test levels
	// (Resources/Levels/Test) as custom levels. Swap holds exactly one move, 0:1 with 1:1, which
	// lines up three in column 1 for its goal of 30; Four's move, 4:1 with 4:2, lines up four in row
	// 1; NoMoves holds no move at all. Their colours are shuffled each round, their layout is not.
	[Collection("Engine")]
	public class PuzzleRoundTests
	{
		static PuzzlePiece Piece(Puzzle puzzle, CRPair cr)
		{
			return puzzle.GetBoardSpot(cr).puzzlePiece;
		}

		static bool BoardFull(Puzzle puzzle)
		{
			return puzzle.board.All(bs => bs.offBoard || bs.puzzlePiece != null);
		}

		[Fact]
		public void ASwipeOnLevelOneMatchesThreeClearsThemRefillsAndCountsAMove()
		{
			Puzzle puzzle = ObstacleRound.StartMain(0);
			Assert.Equal(49, puzzle.allPieces.Count);
			CBoardAnalyzer.CPotentialMatch pm = puzzle.MatchThree_GetBoardAnalyzer().GetPotentialMatches()
				.First(m => !m.m_bTap && !m.m_bMerge && m.m_pBlocks.Count == 1 && m.m_pBlocks[0].ToList(puzzle).Count == 3);
			// The block's spots are those after the swap: the two swapped pieces trade places.
			List<PuzzlePiece> matched = pm.m_pBlocks[0].ToList(puzzle).Select(bs =>
				Piece(puzzle, bs.coordinates == pm.m_crTo ? pm.m_crFrom : bs.coordinates == pm.m_crFrom ? pm.m_crTo : bs.coordinates)).ToList();
			Assert.Single(matched.Select(pp => pp.m_MatchingPieceType).Distinct());

			ObstacleRound.Swipe(pm.m_crFrom, pm.m_crTo);

			Assert.All(matched, pp => Assert.True(pp == null));
			Assert.True(BoardFull(puzzle));
			Assert.Equal(49, puzzle.allPieces.Count);
			Assert.Equal(1, puzzle.movesEvent.movesMade);
			Assert.Equal(19, puzzle.movesEvent.movesLeft);
			Assert.True(puzzle.progressEvent.score > 0);
		}

		// Five's move, 2:2 with 2:3, lines up five in row 2; the pieces falling into it line up three
		// more in column 0 and row 1, which the fill clears once they have landed.
		[Fact]
		public void AFiveInARowLeavesNoLineOfThreeOnceTheBoardSettles()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Five");

			ObstacleRound.Swipe(new CRPair(2, 3), new CRPair(2, 2));

			CBoardAnalyzer analyzer = puzzle.MatchThree_GetBoardAnalyzer();
			List<CBoardAnalyzer.CMatchBlock> blocks = new List<CBoardAnalyzer.CMatchBlock>();
			analyzer.CalcMatches(blocks, analyzer.CreateSimpleBoard());
			Assert.Empty(blocks);
			Assert.True(BoardFull(puzzle));
			Assert.Equal(PuzzlePieceMod.eTypes.ColorBomb, Piece(puzzle, new CRPair(2, 2)).specialPieceLogicType);
		}

		[Fact]
		public void ASwapThatMatchesNothingIsUndoneAndCostsNoMove()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Swap");
			CRPair a = new CRPair(0, 4);
			CRPair b = new CRPair(1, 4);
			PuzzlePiece ppA = Piece(puzzle, a);
			PuzzlePiece ppB = Piece(puzzle, b);

			ObstacleRound.Move(a, b);

			Assert.Same(ppA, Piece(puzzle, a));
			Assert.Same(ppB, Piece(puzzle, b));
			Assert.Equal(puzzle.CalcLocalPosition(a).x, ppA.transform.localPosition.x, 3);
			Assert.Equal(1, puzzle.movesEvent.movesLeft);
			Assert.Equal(0, puzzle.progressEvent.score);
			Assert.False(puzzle.isRoundOver);
		}

		[Fact]
		public void ALineOfFourMakesARowClearThatClearsItsRowWhenHit()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Four");

			ObstacleRound.Move(new CRPair(4, 1), new CRPair(4, 2));

			// The special sits where the swap put the fourth piece.
			PuzzlePiece special = Piece(puzzle, new CRPair(4, 1));
			Assert.Equal(PuzzlePieceMod.eTypes.RowClear, special.specialPieceLogicType);
			Assert.True(BoardFull(puzzle));

			PuzzlePiece[] row = Enumerable.Range(0, 6).Where(c => c != 4).Select(c => Piece(puzzle, new CRPair(c, 1))).ToArray();
			PuzzlePiece below = Piece(puzzle, new CRPair(4, 3));
			int nScore = puzzle.progressEvent.score;
			puzzle.HitPuzzlePiece(special, new Puzzle.HitInfo(0, null, 0f, true, false, false, true, 0));
			ObstacleRound.Step(() => special == null && !puzzle.anyMoving, 600);
			puzzle.MatchThree_RequestFill();
			ObstacleRound.Step(() => BoardFull(puzzle) && !puzzle.anyMoving, 600);

			Assert.All(row, pp => Assert.True(pp == null));
			Assert.True(below != null, "a row clear leaves the other rows");
			Assert.True(puzzle.progressEvent.score > nScore);
		}

		[Fact]
		public void TheRoundIsLostWhenTheMovesRunOut()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Four");

			while (!puzzle.isRoundOver)
			{
				ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			}
			EngineLoop.Step(60);

			Assert.Equal(0, puzzle.movesEvent.movesLeft);
			Assert.False(puzzle.progressEvent.goalAchieved);
			Assert.False(global::Game.Get.puzzleRoundInProgress);
		}

		[Fact]
		public void TheRoundIsWonWhenTheGoalIsReached()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Swap");

			ObstacleRound.Move(new CRPair(0, 1), new CRPair(1, 1));
			EngineLoop.Step(60);

			Assert.True(puzzle.isRoundOver);
			Assert.True(puzzle.progressEvent.goalAchieved);
			Assert.True(puzzle.progressEvent.score >= 30);
			Assert.False(global::Game.Get.puzzleRoundInProgress);
		}

		// Under the pause screen the board takes no swipe and the round's clock stands still;
		// resume lets both go.
		[Fact]
		public void ASwipeUnderThePauseScreenMovesNothingAndCostsNoMove()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Swap");
			PuzzlePiece pp = Piece(puzzle, new CRPair(0, 1));

			Assert.True(Player.Host.Click("pause"));
			double dTime = puzzle.puzzleTime;
			ObstacleRound.Swipe(new CRPair(0, 1), new CRPair(1, 1), false);
			EngineLoop.Step(60);

			Assert.Same(pp, Piece(puzzle, new CRPair(0, 1)));
			Assert.Equal(1, puzzle.movesEvent.movesLeft);
			Assert.Equal(dTime, puzzle.puzzleTime);

			Assert.True(Player.Host.Click("resume"));
			ObstacleRound.Swipe(new CRPair(0, 1), new CRPair(1, 1));
			Assert.Equal(0, puzzle.movesEvent.movesLeft);
			Assert.True(puzzle.puzzleTime > dTime);
		}

		// Level 1 played until it is passed: each move left is turned into points
		// (ScoreRes.m_MovesLeftReward) in one last score before the result is recorded.
		[Fact]
		public void APassedRoundTurnsEachMoveLeftIntoPointsBeforeItsResultIsRecorded()
		{
			Puzzle puzzle = ObstacleRound.StartMain(0);
			List<int> scores = new List<int>();
			ZEventSystem.AddListener<PuzzleProgressEvent>(e => { if (!e.roundOver) scores.Add(e.score); });

			while (!puzzle.isRoundOver)
			{
				ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			}
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.map, 600);

			Assert.True(puzzle.progressEvent.goalAchieved);
			int nMovesLeft = puzzle.movesEvent.movesLeft;
			Assert.True(nMovesLeft > 0);
			Assert.Equal(nMovesLeft * ScoreRes.Get.m_MovesLeftReward, scores[scores.Count - 1] - scores[scores.Count - 2]);
			Assert.Equal(puzzle.progressEvent.score, scores[scores.Count - 1]);
			Assert.Equal(puzzle.progressEvent.score, global::Game.Get.progressTracking.GetLevel(0).progress.highScore);
		}

		// The HUD's pause button opens the pause screen; resume closes it, and quit, once
		// confirmed, gives up the round, which Game ends as failed and leaves for the map.
		[Fact]
		public void PauseResumeThenQuitFromTheHUDGivesUpTheRoundAndGoesBackToTheMap()
		{
			Puzzle puzzle = ObstacleRound.StartMain(0);
			int nLives = global::Game.Get.progressTracking.life.lives;

			Assert.True(Player.Host.Click("pause"));
			Assert.True(UIGameHUD.get.isPaused);
			Assert.True(Player.Host.Click("resume"));
			Assert.False(UIGameHUD.get.isPaused);
			Assert.False(puzzle.isRoundOver);

			// Quit asks first; cancel, or the back key, steps back to the main page, and the back key
			// then closes the screen.
			Assert.True(Player.Host.Click("pause"));
			Assert.True(Player.Host.Click("quit"));
			PauseScreen_UIStates states = UIGameHUD.get.pauseScreen.GetComponent<PauseScreen_UIStates>();
			Assert.True(states.IsIn(PauseScreen.quitconfirm));
			Assert.True(Player.Host.Click("quit_cancel"));
			Assert.True(states.IsIn(PauseScreen.main));
			Assert.True(Player.Host.Click("quit"));
			EngineLoop.Step(30);
			Assert.True(Player.Host.Click(UIGlobal.BACKBUTTON_COMMAND));
			Assert.True(states.IsIn(PauseScreen.main));
			Assert.True(Player.Host.Click(UIGlobal.BACKBUTTON_COMMAND));
			EngineLoop.Step(30);
			Assert.False(UIGameHUD.get.isPaused);
			Assert.False(puzzle.inputHeld);

			// The pause screen's buttons take taps at their points: the sound page and back, then quit.
			Assert.True(Player.Host.Click("pause"));
			states = UIGameHUD.get.pauseScreen.GetComponent<PauseScreen_UIStates>();
			TapPauseScreen("Main/SoundButton");
			Assert.True(states.IsIn(PauseScreen.sound));
			TapPauseScreen("Sound/Done");
			TapPauseScreen("Main/Quit");
			TapPauseScreen("QuitConfirm/No");
			Assert.True(states.IsIn(PauseScreen.main));
			TapPauseScreen("Main/Quit");
			TapPauseScreen("QuitConfirm/Yes");
			Assert.True(puzzle.isRoundOver);
			Assert.False(puzzle.progressEvent.goalAchieved);
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.map, 600);
			Assert.Equal(nLives - 1, global::Game.Get.progressTracking.life.lives);
		}

		static void TapPauseScreen(string sButton)
		{
			GameFlowTests.Tap(UIGameHUD.get.pauseScreen.transform.Find(sButton).gameObject);
		}

		// The sound page's Music and Sfx show their mute icons; a sound played after is silent, and so is
		// the title music of an intro played on a later start.
		[Fact]
		public void TheSoundPagesMusicAndSfxMuteLaterSoundsAndTheIntrosMusicAlsoAfterARestart()
		{
			ObstacleRound.StartMain(0);
			string folder = Application.persistentDataPath;

			Assert.True(Player.Host.Click("pause"));
			TapPauseScreen("Main/SoundButton");
			TapPauseScreen("Sound/Music");
			TapPauseScreen("Sound/Sfx");
			Assert.True(UIGameHUD.get.pauseScreen.transform.Find("Sound/MusicMuteIcon").gameObject.activeSelf);
			Assert.True(UIGameHUD.get.pauseScreen.transform.Find("Sound/SfxMuteIcon").gameObject.activeSelf);
			Assert.Equal(0f, zAudioController.Play("Swap").m_audioSources[0].volume);

			// A later start that plays the intro again.
			LocalSaveData.setBool("GameIntroPlayed", false);
			LocalSaveData.save();
			zUserManager.Reset();
			Player.Host.Start(folder);
			ObstacleRound.Step(() => GameObject.Find("zAudioController/TitleMusic") != null, 600);
			Assert.False(GameObject.Find("zAudioController/TitleMusic").GetComponent<AudioSource>().isPlaying);
			// The music is not an SFX: muted sounds leave its volume alone.
			Assert.Equal(1f, GameObject.Find("zAudioController/TitleMusic").GetComponent<AudioSource>().volume);
			Assert.Equal(0f, zAudioController.Play("Swap").m_audioSources[0].volume);
			// The start's sync is let finish, so the next test's does not wait on it.
			ObstacleRound.Step(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing, 600);
		}

		// The pause screen's retry, once confirmed, gives up the round as quit does (a life is lost)
		// and starts the same level again.
		[Fact]
		public void RetryFromThePauseScreenLosesALifeAndStartsTheSameLevelAgain()
		{
			Puzzle puzzle = ObstacleRound.StartMain(0);
			int nLives = global::Game.Get.progressTracking.life.lives;

			Assert.True(Player.Host.Click("pause"));
			TapPauseScreen("Main/Retry");
			TapPauseScreen("RetryConfirm/Yes");
			ObstacleRound.Step(() => puzzle == null && Puzzle.get != null && ObstacleRound.Idle(), 600);

			Assert.Equal(nLives - 1, global::Game.Get.progressTracking.life.lives);
			Assert.Equal(global::Game.eStates.puzzle, global::Game.Get.gameState);
			Assert.Equal(0, global::Game.Get.selected.levelIndex);
			Assert.Equal(20, Puzzle.get.movesEvent.movesLeft);
		}

		// The timed level after chapter 2's ends, failed, when its time is up; while the pause screen is
		// up its clock stands still.
		[Fact]
		public void TheTimedLevelEndsWhenItsTimeIsUpAndAPauseDoesNotCount()
		{
			Puzzle puzzle = ObstacleRound.StartMain(12);
			int nPlayed = puzzle.timerEvent.timePlayed;
			Assert.True(Player.Host.Click("pause"));
			EngineLoop.Step(600);
			Assert.Equal(nPlayed, puzzle.timerEvent.timePlayed);
			Assert.True(Player.Host.Click("resume"));

			EngineLoop.Step((59 - nPlayed) * 60);
			Assert.False(puzzle.isRoundOver);
			ObstacleRound.Step(() => puzzle.isRoundOver, 120);
			Assert.False(puzzle.progressEvent.goalAchieved);
			Assert.Equal(60, puzzle.timerEvent.timePlayed);
		}

		[Fact]
		public void PotentialMovesFindTheBoardsOneMove()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/Swap");

			List<CBoardAnalyzer.CPotentialMatch> moves = puzzle.MatchThree_GetBoardAnalyzer().GetPotentialMatches();

			CBoardAnalyzer.CPotentialMatch move = Assert.Single(moves);
			Assert.Equal(new[] { new CRPair(0, 1), new CRPair(1, 1) }.OrderBy(cr => cr.col), new[] { move.m_crFrom, move.m_crTo }.OrderBy(cr => cr.col));
		}

		[Fact]
		public void ABoardWithNoMoveIsShuffledIntoOneWithAMoveAndNoMatch()
		{
			// Start waits for the board to have a move.
			Puzzle puzzle = ObstacleRound.Start("Levels/Test/NoMoves");

			Assert.True(puzzle.potentialMoveCount > 0);
			Assert.Equal(36, puzzle.allPieces.Count);
			Assert.True(BoardFull(puzzle));
			CBoardAnalyzer analyzer = puzzle.MatchThree_GetBoardAnalyzer();
			CBoardAnalyzer.CSimpleBoard sb = analyzer.CreateSimpleBoard();
			analyzer.BuildInitialBoard(sb, true);
			Assert.False(analyzer.CalcHasMatches(sb));
			Assert.Equal(5, puzzle.movesEvent.movesLeft);
		}

		[Fact]
		public void ASetFromTheFillGetsTheFillsPieces()
		{
			PuzzleLevel level = Resources.Load<PuzzleLevel>("Levels/Obstacles/Egg");
			PuzzlePieceSet baskets = level.m_Sets[0];
			baskets.m_Pieces = new[] { new PuzzlePieceSet.WeightedPiece { m_PieceType = CommonLevelSetRes.ePrefabTypes.FromFill } };
			try
			{
				Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Egg");
				// The baskets' set takes the fill's pieces, so it deals the fill's six colours.
				Assert.Equal(6, puzzle.puzzleLevelData.GetPieceSetData("B").matchingTypes.Count);
			}
			finally
			{
				Resources.UnloadAsset(level);
			}
		}
	}
}
