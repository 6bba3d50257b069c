using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// A round played on the shipped test levels (Resources/Levels/Test): Swap has exactly one move,
	// swapping 0:1 with 1:1 lines up three G in column 1; Four's move, 4:1 with 4:2, lines up four
	// R in row 1. Moves are made as the player makes them: a touch on one piece, then on the next.
	[Collection("Engine")]
	public class PuzzleRoundTests
	{
		static Puzzle StartRound(string sLevel, int nScoreGoal)
		{
			EngineLoop.Reset();
			UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "puzzle-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Random.InitState(1234);

			GameObject goCam = new GameObject("Camera");
			goCam.tag = "MainCamera";
			goCam.AddComponent<Camera>();

			// What the game's puzzle state has set up before it builds the board.
			global::Game game = new GameObject("Game").AddComponent<global::Game>();
			global::Game.Get = game;
			game.levelSetPrefabs = Resources.Load("Puzzle/LevelSetPrefabs") as CommonLevelSetRes;
			game.selected = new LevelInfo();
			game.selected.loadPuzzleSetRes = Resources.Load("Puzzle/LevelSets/Chapter1") as PuzzleLevelSetRes;
			game.selected.scoreGoal = nScoreGoal;

			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Puzzle/Puzzle") as GameObject);
			Puzzle puzzle = go.GetComponent<Puzzle>();
			puzzle.m_Level = Resources.Load(sLevel) as PuzzleLevel;
			Assert.NotNull(puzzle.m_Level);
			RunUntil(() => puzzle.roundStarted, 60);
			EngineLoop.Step(5);
			return puzzle;
		}

		static void RunUntil(Func<bool> done, int nMaxFrames)
		{
			for (int i = 0; i < nMaxFrames && !done(); ++i)
			{
				EngineLoop.Step();
			}
			Assert.True(done(), "timed out");
		}

		static void Touch(Puzzle puzzle, CRPair cr)
		{
			Vector2 v = puzzle.CRToScreen(cr);
			Input.SetPointer(v, true);
			ZEventSystem.Raise(new InputStartEvent());
			EngineLoop.Step();
			Input.SetPointer(v, false);
			ZEventSystem.Raise(new InputStopEvent());
			EngineLoop.Step();
		}

		static void Swap(Puzzle puzzle, CRPair a, CRPair b)
		{
			Touch(puzzle, a);
			Touch(puzzle, b);
			RunUntil(() => !puzzle.inputHeld || puzzle.isRoundOver, 600);
			EngineLoop.Step(2);
		}

		static PuzzlePiece Piece(Puzzle puzzle, int col, int row)
		{
			return puzzle.GetBoardSpot(new CRPair(col, row)).puzzlePiece;
		}

		static bool BoardFull(Puzzle puzzle)
		{
			return puzzle.board.All(bs => bs.offBoard || bs.puzzlePiece != null);
		}

		[Fact]
		public void SwapThatMatchesThreeClearsRefillsAndCountsAMove()
		{
			Puzzle puzzle = StartRound("Levels/Test/Swap", 100000);
			Assert.Equal(36, puzzle.allPieces.Count);
			PuzzlePiece[] column = { Piece(puzzle, 1, 0), Piece(puzzle, 0, 1), Piece(puzzle, 1, 2) };
			Assert.All(column, pp => Assert.Equal(PuzzlePiece.eMatchingPieceType.p2, pp.m_MatchingPieceType));

			Swap(puzzle, new CRPair(0, 1), new CRPair(1, 1));

			Assert.All(column, pp => Assert.True(pp == null));
			Assert.True(BoardFull(puzzle));
			Assert.Equal(36, puzzle.allPieces.Count);
			Assert.Equal(0, puzzle.movesEvent.movesLeft);
			Assert.Equal(1, puzzle.movesEvent.movesMade);
			Assert.True(puzzle.movesEvent.piecesRemoved >= 3);
			Assert.True(puzzle.progressEvent.score >= 30);
		}

		[Fact]
		public void SwapThatMatchesNothingIsUndoneAndCostsNoMove()
		{
			Puzzle puzzle = StartRound("Levels/Test/Swap", 100000);
			PuzzlePiece a = Piece(puzzle, 0, 4);
			PuzzlePiece b = Piece(puzzle, 1, 4);

			Swap(puzzle, new CRPair(0, 4), new CRPair(1, 4));

			Assert.Same(a, Piece(puzzle, 0, 4));
			Assert.Same(b, Piece(puzzle, 1, 4));
			Assert.Equal(puzzle.CalcLocalPosition(new CRPair(0, 4)).x, a.transform.localPosition.x, 3);
			Assert.Equal(1, puzzle.movesEvent.movesLeft);
			Assert.Equal(0, puzzle.progressEvent.score);
			Assert.False(puzzle.isRoundOver);
			Assert.Contains(ZEventSystem.log, e => e is PieceSelectionEvent && ((PieceSelectionEvent)e).type == PieceSelectionEvent.EType.failed);
		}

		[Fact]
		public void LineOfFourMakesARowClearThatClearsItsRowWhenHit()
		{
			Puzzle puzzle = StartRound("Levels/Test/Four", 100000);

			Swap(puzzle, new CRPair(4, 1), new CRPair(4, 2));

			// The special sits where the swap put the fourth piece.
			PuzzlePiece special = Piece(puzzle, 4, 1);
			Assert.NotNull(special);
			Assert.Equal(PuzzlePieceMod.eTypes.RowClear, special.specialPieceLogicType);
			Assert.True(BoardFull(puzzle));

			PuzzlePiece[] row = Enumerable.Range(0, 6).Where(c => c != 4).Select(c => Piece(puzzle, c, 1)).ToArray();
			PuzzlePiece below = Piece(puzzle, 4, 3);
			int nScore = puzzle.progressEvent.score;
			puzzle.HitPuzzlePiece(special, new Puzzle.HitInfo(0, null, 0f, true, false, false, true, 0));
			RunUntil(() => special == null && !puzzle.anyMoving, 600);
			puzzle.MatchThree_RequestFill();
			EngineLoop.Step(60);

			Assert.All(row, pp => Assert.True(pp == null));
			Assert.True(below != null, "a row clear leaves the other rows");
			Assert.True(puzzle.progressEvent.score > nScore);
			Assert.True(BoardFull(puzzle));
		}

		[Fact]
		public void RoundIsLostWhenTheMovesRunOut()
		{
			Puzzle puzzle = StartRound("Levels/Test/Swap", 100000);

			Swap(puzzle, new CRPair(0, 1), new CRPair(1, 1));
			EngineLoop.Step(60);

			Assert.True(puzzle.isRoundOver);
			Assert.False(puzzle.progressEvent.goalAchieved);
			Assert.Contains(ZEventSystem.log, e => e is PuzzleRoundOverEvent);
			Assert.Contains(ZEventSystem.log, e => e is ProgressRoundOverCalculated && !((ProgressRoundOverCalculated)e).m_PassedThisTime);
		}

		[Fact]
		public void RoundIsWonWhenTheGoalIsReached()
		{
			Puzzle puzzle = StartRound("Levels/Test/Swap", 30);

			Swap(puzzle, new CRPair(0, 1), new CRPair(1, 1));
			EngineLoop.Step(60);

			Assert.True(puzzle.isRoundOver);
			Assert.True(puzzle.progressEvent.goalAchieved);
			Assert.Contains(ZEventSystem.log, e => e is PuzzlePresentationEvent && ((PuzzlePresentationEvent)e).type == PuzzlePresentationEvent.types.RoundOverGoalAchieved);
		}

		[Fact]
		public void PotentialMovesFindTheBoardsOneMove()
		{
			Puzzle puzzle = StartRound("Levels/Test/Swap", 100000);

			puzzle.BuildPotentialMoves(3);
			RunUntil(() => puzzle.MatchThree_GetBoardAnalyzer().ArePotentialMatchesReady(), 60);

			List<MatchThree.CBoardAnalyzer.CPotentialMatch> moves = puzzle.MatchThree_GetBoardAnalyzer().GetPotentialMatches();
			Assert.Single(moves);
			Assert.Equal(new CRPair(0, 1), moves[0].m_crFrom);
			Assert.Equal(new CRPair(1, 1), moves[0].m_crTo);
		}

		[Fact]
		public void BoardWithNoMoveIsShuffledIntoOneWithAMove()
		{
			// NoMoves is laid out in a pattern that holds no move at all.
			Puzzle puzzle = StartRound("Levels/Test/NoMoves", 100000);
			RunUntil(() => puzzle.potentialMoveCount > 0 && !puzzle.isShuffling, 600);

			Assert.Equal(36, puzzle.allPieces.Count);
			Assert.True(BoardFull(puzzle));
			MatchThree.CBoardAnalyzer analyzer = puzzle.MatchThree_GetBoardAnalyzer();
			MatchThree.CBoardAnalyzer.CSimpleBoard sb = analyzer.CreateSimpleBoard();
			analyzer.BuildInitialBoard(sb, true);
			Assert.False(analyzer.CalcHasMatches(sb));
			Assert.Equal(5, puzzle.movesEvent.movesLeft);
		}
	}
}
