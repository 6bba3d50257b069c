using System;
using UnityEngine;
using MatchThree;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// One level for each objective type (Resources/Levels/Obstacles), played through the game's
	// start and the player's taps until its objective is met and the round is won.
	[Collection("Engine")]
	public class ObjectiveTests
	{
		static readonly CRPair ms_crCenter = new CRPair("2:2");

		// Makes the first move the board offers whose match passes the test (any move when none
		// does) until the objective is met; the round is then won.
		static void PlayToGoal(Puzzle puzzle, Func<BoardSpot, bool> prefer)
		{
			Collectible collectible = puzzle.puzzleLevelData.collectibleManager.collectible;
			Assert.False(collectible.complete);
			while (!puzzle.isRoundOver)
			{
				CBoardAnalyzer.CPotentialMatch pm = ObstacleRound.FindMove(prefer) ?? ObstacleRound.FindMove(bs => true);
				ObstacleRound.Move(pm);
			}
			Assert.True(collectible.complete);
			Assert.True(puzzle.progressEvent.goalAchieved);
			Assert.True(puzzle.movesEvent.movesLeft > 0);
		}

		[Fact]
		public void TheItemUnderTheJellyIsRevealedByAMatchOnIt()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/BoardReveal");
			BoardReveal hidden = Assert.Single(puzzle.m_pBoardRevealManager.m_pHiddenBoardReveals);
			// The item (the objective's prefab) lies on the board under the jelly from the start.
			Assert.Equal("RevealSmall(Clone)", hidden.view.name);
			Assert.True(hidden.view.activeInHierarchy);

			PlayToGoal(puzzle, bs => bs.coordinates == ms_crCenter);

			hidden = Assert.Single(puzzle.m_pBoardRevealManager.m_pRevealed);
			Assert.True(hidden.view.activeSelf);
			Assert.False(puzzle.GetBoardSpot(ms_crCenter).hasJelly);
		}

		[Fact]
		public void EggsBroughtDownToTheBasketsAreCollectedUntilTheLevelPasses()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Egg");
			Collectible collectible = puzzle.puzzleLevelData.collectibleManager.collectible;
			PuzzlePiece egg = puzzle.GetBoardSpot(new CRPair("2:4")).puzzlePiece;
			Assert.True(egg != null && egg.IsDropper);

			// Matches below an egg bring it down.
			PlayToGoal(puzzle, bs => puzzle.allPieces.Exists(pp => pp.IsDropper && pp.boardSpot != null && pp.coordinates.col == bs.coordinates.col && pp.coordinates.row < bs.coordinates.row));

			Assert.Equal(2, collectible.collected);
		}

		[Fact]
		public void TheBossIsBeatenByTheHitsOfTheMatchesMade()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Boss");
			// The rival throws from its restaurant, the boss objective's prefab, on the board.
			BossRestaurant restaurant = puzzle.GetComponentInChildren<BossRestaurant>();
			Assert.True(restaurant != null && restaurant.m_RivalThrowAnchor != null);
			PlayToGoal(puzzle, bs => true);

			Assert.True(puzzle.m_pBossManager.beaten);
			Assert.True(puzzle.m_pBossManager.IsMoveDone());
		}

		[Fact]
		public void BreakingTheSwitchPieceOpensTheBoardExpansion()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/BoardExpansion");
			Assert.NotNull(puzzle.GetBoardSpot(ms_crCenter).puzzlePiece.GetComponentInChildren<BoardExpandSwitch>());
			PlayToGoal(puzzle, bs => bs.coordinates == ms_crCenter);

			Assert.True(puzzle.m_pBoardExpansionManager.IsTriggered(0));
		}

		[Fact]
		public void TheClimberClimbsWithTheMatchesNextToItAndJumpsOffTheTop()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Climber");
			Climber climber = Assert.Single(puzzle.climbers);
			Assert.Equal(new CRPair("2:1"), climber.coordinates);

			PlayToGoal(puzzle, bs => Climber.all.Count > 0 && Climber.all[0].IsOnOrNextTo(bs.coordinates));

			Assert.Empty(Climber.all);
		}

		[Fact]
		public void TheCustomerWalksOutOnceMatchesHaveLaidThePathToTheExit()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/BuildPath");
			PathFollower follower = Assert.Single(puzzle.followers);
			Assert.Equal(1, follower.hitsLeft);

			PlayToGoal(puzzle, bs => !bs.hasPath);

			Assert.True(puzzle.GetBoardSpot(new CRPair("1:5")).hasPath);
			Assert.True(Assert.Single(puzzle.followers).done);
		}

		[Fact]
		public void AMatchOnTheCakesCellDecoratesAndFinishesIt()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Decorate");
			Cake cake = Assert.Single(puzzle.cakes);
			Assert.True(puzzle.GetBoardSpot(ms_crCenter).isOnCake);
			Assert.Equal(1, cake.hitsLeft);

			PlayToGoal(puzzle, bs => bs.coordinates == ms_crCenter);

			Assert.Equal(0, cake.hitsLeft);
			Assert.True(cake.transform.Find("Rose").gameObject.activeSelf);
		}

		[Fact]
		public void AWalkerWalksOnAfterAMoveStepsRightWithEachMoveAndCrossesTheBoard()
		{
			Puzzle puzzle = ObstacleRound.Start("Levels/Obstacles/Walker");
			Assert.Equal(0, puzzle.walkerManager.CalcNumWalkers());

			ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			PuzzlePiece walker = puzzle.GetBoardSpot(new CRPair("0:2")).puzzlePiece;
			Assert.True(walker.isWalker);
			ObstacleRound.Move(ObstacleRound.FindMove(bs => true));
			// One step right (a match below may also have let it fall).
			Assert.Equal(1, walker.coordinates.col);

			PlayToGoal(puzzle, bs => true);

			Assert.True(walker == null);
		}
	}
}
