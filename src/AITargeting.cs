using System.Collections.Generic;

// Picks targets for pieces that aim themselves (the touch AI bomb) and rates spots for the hints:
// the worth of a spot is what hitting it does towards the level's goal.
public class AITargeting
{
	// How many hits a dropper above this spot still waits on: breaking a piece here lets every
	// dropper higher in the column fall one step.
	public int GetDropperNodeValidHitCount(CRPair cr)
	{
		Puzzle puzzle = Puzzle.get;
		int nCount = 0;
		CRPair crUp = cr + CRPair.GetRelative(CRPair.eRelatives.top);
		for (BoardSpot bs = puzzle.GetBoardSpot(crUp); bs != null; bs = puzzle.GetBoardSpot(bs.coordinates + CRPair.GetRelative(CRPair.eRelatives.top)))
		{
			if (bs.puzzlePiece != null && bs.puzzlePiece.IsDropper)
			{
				++nCount;
			}
		}
		return nCount;
	}

	// The worth of hitting a spot: its blockers, jelly and cases, dropper help, and a piece that
	// the active goal collects.
	public int CalcSpotValue(BoardSpot bs)
	{
		if (bs == null || bs.offBoard)
		{
			return 0;
		}
		int nValue = bs.m_Block * 3 + bs.m_Jelly * 2 + bs.m_Case * 2 + GetDropperNodeValidHitCount(bs.coordinates);
		if (bs.isOnCake)
		{
			nValue += 2;
		}
		if (bs.puzzlePiece != null && Puzzle.get.IsGoalPiece(bs.puzzlePiece))
		{
			nValue += 2;
		}
		return nValue;
	}

	// The best spot to hit other than those given; ties go to the first in board order.
	public BoardSpot FindTarget(ICollection<BoardSpot> exclude)
	{
		BoardSpot bsBest = null;
		int nBest = -1;
		foreach (BoardSpot bs in Puzzle.get.board)
		{
			if (bs.offBoard || bs.steelBlocked || (exclude != null && exclude.Contains(bs)))
			{
				continue;
			}
			if (bs.puzzlePiece == null && bs.m_Block <= 0)
			{
				continue;
			}
			int nValue = CalcSpotValue(bs);
			if (nValue > nBest)
			{
				nBest = nValue;
				bsBest = bs;
			}
		}
		return bsBest;
	}
}
