using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MatchThree;

namespace GameTests
{
	// Starts a puzzle round the way the game does: the host starts Game; a main level is selected,
	// or a PuzzleContext names a custom level (as PuzzleSharingManager does); then
	// Game.RequestPuzzleState opens the puzzle. Moves are made by tapping the two pieces on screen,
	// or swiping from one to the other, as the player does.
	static class ObstacleRound
	{
		static void StartGame()
		{
			string sDataPath = Path.Combine(Path.GetTempPath(), "obstacle-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sDataPath);
			// The player's data is read afresh from this folder, not kept from an earlier test.
			zUserManager.Reset();
			Player.Host.Start(sDataPath);
			// The same board every run, whichever test ran before.
			UnityEngine.Random.InitState(1);
			Step(() => global::Game.Get != null && global::Game.Get.gameState == global::Game.eStates.map, 600);
		}

		// A main-game level, as the map starts it: selected, then the puzzle state requested.
		public static Puzzle StartMain(int nLevelIndex)
		{
			StartGame();
			global::Game.Get.SetSelected(LevelInfo.GetLevelInfo(nLevelIndex));
			global::Game.Get.RequestPuzzleState(null);
			Settle();
			return Puzzle.get;
		}

		public static Puzzle Start(string sLevelPath)
		{
			StartGame();

			CustomLevelInfo levelInfo = new CustomLevelInfo();
			levelInfo.levelPath = sLevelPath;
			levelInfo.levelIndex = 0;
			PuzzleContext ctx = new PuzzleContext();
			ctx.activeCustomLevelInfo = levelInfo;
			ctx.customLevelProgress = new List<LevelProgress> { new LevelProgress() };
			ctx.modeName = "ObstacleTest";
			global::Game.Get.puzzleContext = ctx;
			global::Game.Get.RequestPuzzleState(ctx);

			Settle();
			return Puzzle.get;
		}

		// The board waits for the player: nothing moving or selected, no tip showing after the
		// last move (the selector takes no touch until it is gone), its moves known.
		public static bool Idle()
		{
			Puzzle p = Puzzle.get;
			if (p == null || p.board == null)
			{
				return false;
			}
			PuzzleHints hints = p.GetComponentInChildren<PuzzleHints>();
			return !p.isCascading && !p.anyMoving && !p.anyMovingBS && !p.roundSuspended && !p.inputHeld && p.selectedList.Count == 0 &&
				(hints == null || hints.showing == null) &&
				p.MatchThree_GetBoardAnalyzer() != null && p.MatchThree_GetBoardAnalyzer().potentialMatchCount > 0;
		}

		// Idle, or the round is over (a won or lost round stays suspended).
		public static bool Settled()
		{
			Puzzle p = Puzzle.get;
			return p != null && p.board != null && (Idle() || (p.isRoundOver && !p.isCascading));
		}

		// Steps until the round has settled for a few frames in a row: the selector takes its
		// next touch only once the coroutines of the last move have all returned.
		public static void Settle()
		{
			int nSettled = 0;
			Step(() => (nSettled = Settled() ? nSettled + 1 : 0) >= 5, 3000);
		}

		public static void Step(Func<bool> done, int nMaxFrames)
		{
			for (int i = 0; i < nMaxFrames && !done(); ++i)
			{
				EngineLoop.Step(1);
			}
			Xunit.Assert.True(done(), "not reached in " + nMaxFrames + " frames");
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
			Move(pm.m_crFrom, pm.m_crTo);
		}

		public static void Move(CRPair crFrom, CRPair crTo)
		{
			Tap(crFrom);
			EngineLoop.Step(2);
			Tap(crTo);
			EngineLoop.Step(2);
			Settle();
		}

		public static void Tap(CRPair cr)
		{
			Vector3 v = Screen(cr);
			Execute("tap {0} {1}", v.x, v.y);
			EngineLoop.Step(1);
		}

		// The player's drag from one piece onto its neighbour; the board settles after it unless
		// bSettle is false (under the pause screen it never does).
		public static void Swipe(CRPair crFrom, CRPair crTo, bool bSettle = true)
		{
			Vector3 a = Screen(crFrom);
			Vector3 b = Screen(crTo);
			Execute("swipe {0} {1} {2} {3}", a.x, a.y, b.x, b.y);
			EngineLoop.Step(2);
			if (bSettle)
			{
				Settle();
			}
		}

		static Vector3 Screen(CRPair cr)
		{
			Vector3 vWorld = Puzzle.get.transform.TransformPoint(Puzzle.get.GetBoardSpot(cr).localPosition);
			return Camera.main.WorldToScreenPoint(vWorld);
		}

		static void Execute(string sFormat, params object[] args)
		{
			Player.Host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, sFormat, args), TextWriter.Null);
		}

		public static bool IsNextTo(CRPair a, CRPair b)
		{
			return Math.Abs(a.row - b.row) + Math.Abs(a.col - b.col) == 1;
		}
	}
}
