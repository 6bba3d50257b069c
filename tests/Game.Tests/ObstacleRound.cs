using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MatchThree;

namespace GameTests
{
	// Starts a puzzle round on one level the way the game launches a custom level (as
	// PuzzleSharingManager does): the host starts Game, a PuzzleContext names the level, and
	// Game.RequestPuzzleState opens the puzzle. Moves are made by tapping the two pieces on screen,
	// as the player does.
	static class ObstacleRound
	{
		public static Puzzle Start(string sLevelPath)
		{
			string sDataPath = Path.Combine(Path.GetTempPath(), "obstacle-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sDataPath);
			Player.Host.Start(sDataPath);
			// The same board every run, whichever test ran before.
			UnityEngine.Random.InitState(1);
			Step(() => global::Game.Get != null && global::Game.Get.gameState == global::Game.eStates.map, 600);

			CustomLevelInfo levelInfo = new CustomLevelInfo();
			levelInfo.levelPath = sLevelPath;
			levelInfo.levelIndex = 0;
			PuzzleContext ctx = new PuzzleContext();
			ctx.activeCustomLevelInfo = levelInfo;
			ctx.customLevelProgress = new List<LevelProgress> { new LevelProgress() };
			ctx.modeName = "ObstacleTest";
			global::Game.Get.puzzleContext = ctx;
			global::Game.Get.RequestPuzzleState(ctx);

			Step(() => Puzzle.get != null && Puzzle.get.board != null && Idle(), 3000);
			return Puzzle.get;
		}

		public static bool Idle()
		{
			Puzzle p = Puzzle.get;
			return p != null && !p.isCascading && !p.anyMoving && !p.anyMovingBS && !p.roundSuspended && !p.inputHeld && p.selectedList.Count == 0 &&
				p.MatchThree_GetBoardAnalyzer() != null && p.MatchThree_GetBoardAnalyzer().potentialMatchCount > 0;
		}

		// Idle, or the round is over (a won or lost round stays suspended).
		public static bool Settled()
		{
			return Idle() || (Puzzle.get != null && Puzzle.get.isRoundOver && !Puzzle.get.isCascading);
		}

		public static void Step(Func<bool> done, int nMaxFrames)
		{
			for (int i = 0; i < nMaxFrames && !done(); ++i)
			{
				EngineLoop.Step(1);
			}
			if (!done())
			{
				throw new TimeoutException("the board did not settle in " + nMaxFrames + " frames");
			}
		}

		// The first swap the analyzer offers whose match has a spot passing the test.
		public static CBoardAnalyzer.CPotentialMatch FindMove(Func<BoardSpot, bool> test)
		{
			Puzzle p = Puzzle.get;
			foreach (CBoardAnalyzer.CPotentialMatch pm in p.MatchThree_GetBoardAnalyzer().GetPotentialMatches())
			{
				if (pm.m_bTap || pm.m_bMerge || pm.m_pBlocks == null)
					continue;
				foreach (CBoardAnalyzer.CMatchBlock block in pm.m_pBlocks)
				{
					foreach (BoardSpot bs in block.ToList(p))
					{
						if (test(bs))
							return pm;
					}
				}
			}
			return null;
		}

		public static void Move(CBoardAnalyzer.CPotentialMatch pm)
		{
			Tap(pm.m_crFrom);
			EngineLoop.Step(2);
			Tap(pm.m_crTo);
			EngineLoop.Step(2);
			Step(Settled, 3000);
		}

		public static void Tap(CRPair cr)
		{
			Vector3 vWorld = Puzzle.get.transform.TransformPoint(Puzzle.get.GetBoardSpot(cr).localPosition);
			Vector3 vScreen = Camera.main.WorldToScreenPoint(vWorld);
			Player.Host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", vScreen.x, vScreen.y), TextWriter.Null);
			EngineLoop.Step(1);
		}

		public static bool IsNextTo(CRPair a, CRPair b)
		{
			return Math.Abs(a.row - b.row) + Math.Abs(a.col - b.col) == 1;
		}
	}
}
