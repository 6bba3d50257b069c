using UnityEngine;
using System.Collections.Generic;

// One coordinate of the board: the piece on it and what the spot itself holds (blocker layers,
// jelly, a case, frosting, path), as the map's piece set made it.
public class BoardSpot
{
	PuzzlePiece m_PuzzlePiece;

	public BoardSpot(CRPair cr, BoardModsAndPiece bmpIn)
	{
		coordinates = cr;
		bmp = bmpIn;
		PuzzlePieceSet.SpotSettings ss = bmp != null ? bmp.spot : null;
		// A coordinate the map names no known set for is off the board.
		if (ss == null)
		{
			offBoard = true;
		}
		else
		{
			offBoard = ss.m_OffBoard || ss.m_PassThru;
			steelBlocked = ss.m_SteelBlocked;
			m_Block = ss.m_Block;
			m_Jelly = ss.m_Jelly;
			m_Case = ss.m_Case;
			frosted = ss.m_Frosted;
			multiplyPiece = ss.m_Multiply;
			hasPath = ss.m_Path;
		}
		localPosition = Puzzle.get != null ? Puzzle.get.CalcLocalPosition(cr) : Vector3.zero;
		boardCell = new BoardCell(this);
		boardCell.passThru = ss != null && ss.m_PassThru && !ss.m_OffBoard;
		boardCell.isBasket = ss != null && ss.m_Basket;
	}

	public CRPair coordinates { get; private set; }
	public Vector3 localPosition { get; private set; }
	public BoardCell boardCell { get; private set; }
	public BoardModsAndPiece bmp { get; private set; }

	public PuzzlePiece puzzlePiece
	{
		get { return m_PuzzlePiece; }
		set
		{
			m_PuzzlePiece = value;
			if (value != null)
			{
				value.boardSpot = this;
			}
		}
	}

	public int m_Block;
	public int m_Jelly;
	public int m_Case;

	public bool offBoard { get; private set; }
	public bool steelBlocked { get; private set; }
	public bool frosted { get; set; }
	public bool multiplyPiece { get; set; }
	public bool hasPath { get; private set; }
	// Locked spots keep their piece where it is: nothing swaps it and nothing falls out of it.
	public bool locked { get; set; }
	public Pie pie { get; set; }

	public bool hasJelly { get { return m_Jelly > 0; } }
	public bool encased { get { return m_Case > 0; } }
	public bool isInIceBlock { get { return boardCell.iceBlock != null; } }
	public bool isInPie { get { return pie != null; } }
	public bool isOnCake { get { return GetCake() != null; } }
	// A spot whose piece (if any) can't match: off the board, steel, or under blocker layers.
	public bool blocked { get { return offBoard || steelBlocked || m_Block > 0; } }
	// A spot that can hold a piece now.
	public bool canHoldPiece { get { return !blocked && !isInPie; } }
	public bool swappable { get { return !blocked && !encased && !isInIceBlock && !locked && !isInPie; } }
	public bool isVisible
	{
		get
		{
			if (offBoard)
			{
				return false;
			}
			Puzzle puzzle = Puzzle.get;
			return puzzle == null || puzzle.puzzleView == null || puzzle.puzzleView.IsInView(coordinates);
		}
	}

	public Cake GetCake()
	{
		Puzzle puzzle = Puzzle.get;
		if (puzzle == null || puzzle.cakes == null)
		{
			return null;
		}
		foreach (Cake cake in puzzle.cakes)
		{
			if (cake != null && cake.IsOnCake(coordinates))
			{
				return cake;
			}
		}
		return null;
	}

	public bool PieClicked()
	{
		return pie != null && pie.Clicked(this);
	}

	IEnumerable<BoardSpot> sides
	{
		get
		{
			foreach (CRPair crSide in CRPair.m_Sides)
			{
				BoardSpot bs = Puzzle.get.GetBoardSpot(coordinates + crSide);
				if (bs != null)
				{
					yield return bs;
				}
			}
		}
	}

	public bool IsAdjacentToNonSteelBlocker()
	{
		foreach (BoardSpot bs in sides)
		{
			if (!bs.offBoard && !bs.steelBlocked && bs.m_Block > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsAdjacentToDestroyOnAdjacent()
	{
		foreach (BoardSpot bs in sides)
		{
			if (bs.puzzlePiece != null && bs.puzzlePiece.m_DestroyOnAdjacent)
			{
				return true;
			}
		}
		return false;
	}

	// The spots beside this one that a match here breaks: blocker layers and pieces that break
	// when a neighbour matches.
	public List<BoardSpot> GetAdjacentDestroys()
	{
		List<BoardSpot> list = new List<BoardSpot>(4);
		foreach (BoardSpot bs in sides)
		{
			if ((!bs.offBoard && !bs.steelBlocked && bs.m_Block > 0) || (bs.puzzlePiece != null && bs.puzzlePiece.m_DestroyOnAdjacent))
			{
				list.Add(bs);
			}
		}
		return list;
	}

	// Gives the piece just placed at setup the add-on mod its set may hand out with it.
	public void ApplyStickies()
	{
		if (m_PuzzlePiece == null || bmp == null || bmp.pieceSetData == null)
		{
			return;
		}
		Puzzle puzzle = Puzzle.get;
		PuzzleLevel.MatchBuilder mb = puzzle.puzzleLevelData.GetMatchBuilder(PuzzleLevel.MatchBuilder.eTypes.initial);
		if (mb != null && mb.m_NoAddOns)
		{
			return;
		}
		PuzzleLevelData.AddonTracker aot = puzzle.puzzleLevelData.GetAddOn(bmp.puzzlePiece, bmp.pieceSetData);
		if (aot != null)
		{
			puzzle.ApplyAddOn(m_PuzzlePiece, aot);
		}
	}

	// Runs once the whole board is built: pieces left on spots that can't hold one go, and the
	// piece on the spot takes its spot's state.
	public void InitMods()
	{
		if (m_PuzzlePiece != null && !canHoldPiece)
		{
			m_PuzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
			m_PuzzlePiece.Die(false);
			m_PuzzlePiece = null;
		}
		if (m_PuzzlePiece != null)
		{
			m_PuzzlePiece.SendMessage("SpotModsChanged", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ForceAddPath()
	{
		hasPath = true;
	}

	public void ClearPath()
	{
		hasPath = false;
	}

	public override string ToString()
	{
		return "BoardSpot " + coordinates;
	}
}
