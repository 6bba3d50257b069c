/*
 * Each test starts a round through ObstacleRound, either as a custom obstacle level or as main
 * level index 3, and finds a move whose match touches the obstacle. It plays that move and checks
 * the obstacle's state, its events and the level's collectible. ZEventSystem listeners are removed
 * in finally blocks, so a failed assert leaves no listener behind to record a later test's events.
 */
using System.Collections.Generic;
using UnityEngine;
using MatchThree;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	/// <summary>
	/// xUnit runs the tests of one collection one at a time, which these need because every round
	/// is reached through the shared Puzzle.get and Game.Get.
	/// </summary>
	[Collection("Engine")]
	public class ObstacleTests
	{
		static readonly CRPair ms_crCenter = new CRPair("2:2");

		[Fact]
		public void IceBlockTakesAHitFromEachMatchNextToItAndBreaksIntoItsObjective()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Ice");
			IceBlock ice = IceBlock.GetIceBlock(ms_crCenter);
			Assert.NotNull(ice);
			// Two hits: the first move leaves 1, and the second breaks the block.
			Assert.Equal(2, ice.hitsLeft);
			Assert.True(puzzle.GetBoardSpot(ms_crCenter).isInIceBlock);
			Collectible collectible = puzzle.puzzleLevelData.collectibleManager.collectible;

			List<IceBlockEvent.eActions> events = new List<IceBlockEvent.eActions>();
			ZEventSystem.EventDelegate<IceBlockEvent> listener = e => events.Add(e.action);
			ZEventSystem.AddListener(listener);
			try
			{
				// FindMove returns the first swap the analyzer offers that has a matched spot on
				// or beside the block; a match there hits it.
				CBoardAnalyzer.CPotentialMatch near = ObstacleRound.FindMove(bs => ice.IsOnOrNextTo(bs.coordinates));
				Assert.NotNull(near);
				ObstacleRound.Move(near);
				Assert.Equal(1, ice.hitsLeft);
				Assert.Contains(IceBlockEvent.eActions.hit, events);
				// The hit alone collects nothing; the objective counts only once the block breaks.
				Assert.Equal(0, collectible.collected);

				near = ObstacleRound.FindMove(bs => ice.IsOnOrNextTo(bs.coordinates));
				Assert.NotNull(near);
				ObstacleRound.Move(near);
				Assert.True(ice.broken);
				Assert.Contains(IceBlockEvent.eActions.destroyed, events);
				Assert.False(puzzle.GetBoardSpot(ms_crCenter).isInIceBlock);
				// One collected already completes the objective, so the level asks for a single
				// block.
				Assert.Equal(1, collectible.collected);
				Assert.True(collectible.complete);
			}
			finally
			{
				ZEventSystem.RemoveListener(listener);
			}
		}

		[Fact]
		public void PieFilledByAMatchNextToItIsServedByATap()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Pie");
			Pie pie = Pie.GetPie(ms_crCenter);
			Assert.NotNull(pie);
			Assert.True(puzzle.GetBoardSpot(ms_crCenter).isInPie);
			Collectible collectible = puzzle.puzzleLevelData.collectibleManager.collectible;

			// An empty pie does not take a tap, and the tap costs no move.
			int nMoves = puzzle.movesEvent.movesLeft;
			// Tap steps only one frame, so Settle lets the board finish handling the touch before
			// the pie and the move count are checked.
			ObstacleRound.Tap(ms_crCenter);
			ObstacleRound.Settle();
			Assert.False(pie.served);
			Assert.Equal(nMoves, puzzle.movesEvent.movesLeft);

			// IsNextTo requires a row-plus-column distance of exactly 1, so the match must be
			// beside the pie's cell, not on it.
			CBoardAnalyzer.CPotentialMatch near = ObstacleRound.FindMove(bs => ObstacleRound.IsNextTo(bs.coordinates, ms_crCenter));
			Assert.NotNull(near);
			ObstacleRound.Move(near);
			Assert.True(pie.isReady);

			ObstacleRound.Tap(ms_crCenter);
			ObstacleRound.Settle();
			Assert.Equal(1, collectible.collected);
			Assert.True(collectible.complete);
			// Its last serving leaves the board, and its cell takes a piece again.
			Assert.True(pie.destroyed);
			Assert.False(puzzle.GetBoardSpot(ms_crCenter).isInPie);
		}

		[Fact]
		public void AMysteryBoxOnTheBoardBecomesAPieceWhenItIsMatched()
		{
			// The fourth level of the map (the order level) drops mystery boxes.
			Puzzle puzzle = ObstacleRound.StartMain(3);
			PuzzlePiece box = puzzle.allPieces.Find(pp => pp.GetComponentInChildren<SPMysteryBox>() != null);
			Assert.NotNull(box);
			CRPair crBox = box.coordinates;
			// A box on the opening board opens and spins its contents from the start; the third is the one chosen.
			SPMysteryBox sp = box.GetComponentInChildren<SPMysteryBox>();
			// Waits up to 60 frames for the opening box to show its spinning cube.
			ObstacleRound.Step(() => sp.m_spinningCube.activeSelf, 60);
			// Index 2 is the third attach point; its type is read now, because the move destroys
			// the box and its contents.
			PuzzlePiece.eMatchingPieceType chosen = sp.m_pieceAttachPoints[2].GetComponentInChildren<PuzzlePiece>().m_MatchingPieceType;

			List<PuzzlePiece> replaced = new List<PuzzlePiece>();
			ZEventSystem.EventDelegate<PuzzlePieceReplaced> listener = e => replaced.Add(e.pp);
			ZEventSystem.AddListener(listener);
			try
			{
				ObstacleRound.Move(ObstacleRound.FindMove(bs => bs.coordinates == crBox));
			}
			finally
			{
				ZEventSystem.RemoveListener(listener);
			}

			// Unity's overloaded == reports a destroyed object as null, so this checks that the
			// box was destroyed by the match.
			Assert.True(box == null);
			// It opens into the chosen piece of its contents, which stays on the board.
			PuzzlePiece piece = Assert.Single(replaced);
			Assert.True(piece != null && piece.boardSpot != null);
			Assert.Null(piece.GetComponentInChildren<SPMysteryBox>());
			Assert.Equal(chosen, piece.m_MatchingPieceType);
		}

		[Fact]
		public void AMysteryBoxMatchedBeforeItOpensSpinsOnePieceOnEachPoint()
		{
			Puzzle puzzle = ObstacleRound.StartMain(3);
			PuzzlePiece box = puzzle.allPieces.Find(pp => pp.GetComponentInChildren<SPMysteryBox>() != null);
			SPMysteryBox sp = box.GetComponentInChildren<SPMysteryBox>();
			// Matched while it still waits to open: it opens once, with one piece on each point.
			Assert.False(sp.m_spinningCube.activeSelf);
			CBoardAnalyzer.CPotentialMatch pm = ObstacleRound.FindMove(bs => bs.coordinates == box.coordinates);
			// With bSettle false the swipe returns after two frames, so each frame of the opening
			// can be watched below.
			ObstacleRound.Swipe(pm.m_crFrom, pm.m_crTo, false);
			int nMost = 0;
			ObstacleRound.Step(() =>
			{
				if (box == null)
				{
					return true;
				}
				foreach (Transform t in sp.m_pieceAttachPoints)
				{
					// nMost keeps the most pieces any single point held in any frame until the box
					// is gone; a final value of 1 means no point ever held two.
					nMost = Mathf.Max(nMost, t.GetComponentsInChildren<PuzzlePiece>().Length);
				}
				return false;
			}, 300);
			Assert.Equal(1, nMost);
		}
	}
}
