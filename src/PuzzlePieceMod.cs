using UnityEngine;
using System.Collections.Generic;

// What makes a piece special: the object attached to a piece (with its SpecialPiece) that says
// what it clears when it goes off.
public class PuzzlePieceMod : MonoBehaviour
{
	// The order counts: a merge of two specials consumes the one of the lower type.
	public enum eTypes
	{
		invalid,
		ColorBomb,
		RowClear,
		ColumnClear,
		Bomb,
		GrowingGem,
		TouchAIBomb,
		RowAndColumnClear,
		FatRowClear,
		FatColumnClear,
		TripleRowClear,
		TripleColumnClear,
		ReplaceColorBomb,
		MysteryBox,
		FallingBlocker,
		Sheep,
		DoubleBomb,
		DoubleColorBomb,
		ReplaceAIBomb,
		DoubleAIBomb,
	}

	// The spots one special piece going off hits.
	public class DestList
	{
		public DestList(PuzzlePieceMod ppm)
		{
			mod = ppm;
			spots = new List<BoardSpot>(32);
			color = Color.white;
		}

		public PuzzlePieceMod mod { get; private set; }
		public List<BoardSpot> spots { get; private set; }
		public int scoreSetID;
		public Color color;
		public bool frosted;

		public void Add(BoardSpot bs)
		{
			if (bs != null && !bs.offBoard && !spots.Contains(bs))
			{
				spots.Add(bs);
			}
		}
	}

	public eTypes m_Type;
	// A mod that takes the piece's colour away (the colour bomb matches nothing by colour).
	public bool m_NoColor;
	public bool m_PostRoundSpawnDisabled;
	// Radius of the area a bomb clears (1 is 3x3).
	public int m_Radius = 1;

	// Set by merges: the piece types and mods that set this one off, and their build-on-merge
	// layers.
	public PuzzlePiece.eMatchingPieceType destroyedByPieceType = PuzzlePiece.eMatchingPieceType.none;
	public PuzzlePiece.eMatchingPieceType destroyedByPieceType2 = PuzzlePiece.eMatchingPieceType.none;
	public eTypes destroyedByPieceMod = eTypes.invalid;
	public eTypes destroyedByPieceMod2 = eTypes.invalid;
	public int destroyedByPieceModCount;
	public int destroyedByPieceModCount2;

	PuzzlePiece m_pp;

	public bool isTriggered { get; private set; }

	public PuzzlePiece getPuzzlePiece
	{
		get
		{
			if (m_pp == null)
			{
				m_pp = GetComponentInParent<PuzzlePiece>();
			}
			return m_pp;
		}
	}

	public void Attach(PuzzlePiece pp)
	{
		m_pp = pp;
		if (m_NoColor)
		{
			pp.m_MatchingPieceType = PuzzlePiece.eMatchingPieceType.none;
		}
	}

	public void SetTriggered(bool bTriggered)
	{
		isTriggered = bTriggered;
		SendMessage("PieceTriggered", SendMessageOptions.DontRequireReceiver);
	}

	static void AddRow(int nRow, DestList dl)
	{
		Puzzle puzzle = Puzzle.get;
		for (int c = 0; c < puzzle.cols; ++c)
		{
			dl.Add(puzzle.GetBoardSpot(new CRPair(c, nRow)));
		}
	}

	static void AddCol(int nCol, DestList dl)
	{
		Puzzle puzzle = Puzzle.get;
		for (int r = 0; r < puzzle.rows; ++r)
		{
			dl.Add(puzzle.GetBoardSpot(new CRPair(nCol, r)));
		}
	}

	// The rows from nHalfWidth above bs to nHalfWidth below it.
	public static void BuildFatRowClear(BoardSpot bs, DestList dl, int nHalfWidth)
	{
		for (int r = bs.coordinates.row - nHalfWidth; r <= bs.coordinates.row + nHalfWidth; ++r)
		{
			AddRow(r, dl);
		}
	}

	public static void BuildFatColClear(BoardSpot bs, DestList dl, int nHalfWidth)
	{
		for (int c = bs.coordinates.col - nHalfWidth; c <= bs.coordinates.col + nHalfWidth; ++c)
		{
			AddCol(c, dl);
		}
	}

	public static void BuildArea(BoardSpot bs, DestList dl, int nRadius)
	{
		Puzzle puzzle = Puzzle.get;
		for (int r = -nRadius; r <= nRadius; ++r)
		{
			for (int c = -nRadius; c <= nRadius; ++c)
			{
				dl.Add(puzzle.GetBoardSpot(bs.coordinates + new CRPair(c, r)));
			}
		}
	}

	// Every spot holding a piece of the type; with none, the type most common on the board.
	public static void BuildColorClear(PuzzlePiece.eMatchingPieceType eType, DestList dl)
	{
		Puzzle puzzle = Puzzle.get;
		if (eType == PuzzlePiece.eMatchingPieceType.none)
		{
			eType = puzzle.CalcMostCommonPieceType();
		}
		foreach (BoardSpot bs in puzzle.board)
		{
			PuzzlePiece pp = bs.puzzlePiece;
			if (pp != null && pp.IsMatchingType && pp.m_MatchingPieceType == eType && eType != PuzzlePiece.eMatchingPieceType.none)
			{
				dl.Add(bs);
			}
		}
	}

	// The spots this mod clears going off at bs.
	public void BuildDestList(BoardSpot bs, DestList dl)
	{
		switch (m_Type)
		{
		case eTypes.RowClear:
			BuildFatRowClear(bs, dl, 0);
			break;
		case eTypes.ColumnClear:
			BuildFatColClear(bs, dl, 0);
			break;
		case eTypes.RowAndColumnClear:
			BuildFatRowClear(bs, dl, 0);
			BuildFatColClear(bs, dl, 0);
			break;
		case eTypes.FatRowClear:
		case eTypes.TripleRowClear:
			BuildFatRowClear(bs, dl, 1);
			break;
		case eTypes.FatColumnClear:
		case eTypes.TripleColumnClear:
			BuildFatColClear(bs, dl, 1);
			break;
		case eTypes.Bomb:
		case eTypes.GrowingGem:
			BuildArea(bs, dl, Mathf.Max(1, m_Radius + destroyedByPieceModCount));
			break;
		case eTypes.DoubleBomb:
			BuildArea(bs, dl, Mathf.Max(2, m_Radius));
			break;
		case eTypes.ColorBomb:
		case eTypes.ReplaceColorBomb:
			BuildColorClear(destroyedByPieceType, dl);
			break;
		case eTypes.DoubleColorBomb:
			foreach (BoardSpot bsAll in Puzzle.get.board)
			{
				dl.Add(bsAll);
			}
			break;
		case eTypes.TouchAIBomb:
		case eTypes.ReplaceAIBomb:
		case eTypes.DoubleAIBomb:
			{
				BuildArea(bs, dl, 0);
				int nTargets = m_Type == eTypes.DoubleAIBomb ? 3 : 1;
				for (int i = 0; i < nTargets; ++i)
				{
					BoardSpot bsTarget = Puzzle.get.aiTargeting.FindTarget(dl.spots);
					if (bsTarget == null)
					{
						break;
					}
					if (m_Type == eTypes.ReplaceAIBomb)
					{
						BuildArea(bsTarget, dl, 1);
					}
					else
					{
						dl.Add(bsTarget);
					}
				}
			}
			break;
		default:
			dl.Add(bs);
			break;
		}
	}
}
