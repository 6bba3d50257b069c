using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A level's transport between board cells: a conveyor belt carrying the pieces on a straight run
/// of cells one cell along after each move, or a teleport passing pieces that fall into its start
/// cell out of its end cell.
/// </summary>
[System.Serializable]
public class Transport
{
	public enum eTypes
	{
		ConveyorBelt,
		Teleport,
	}

	public eTypes m_Type;
	public string m_Start;
	public string m_End;

	public CRPair start { get { return new CRPair(m_Start); } }
	public CRPair end { get { return new CRPair(m_End); } }

	/// <summary>
	/// The cells from start to end along a row or a column (a teleport: just its two ends).
	/// </summary>
	public List<CRPair> GetCells()
	{
		List<CRPair> cells = new List<CRPair>();
		CRPair crStart = start;
		CRPair crEnd = end;
		if (m_Type == eTypes.Teleport || (crStart.row != crEnd.row && crStart.col != crEnd.col))
		{
			cells.Add(crStart);
			cells.Add(crEnd);
			return cells;
		}
		int nRowStep = System.Math.Sign(crEnd.row - crStart.row);
		int nColStep = System.Math.Sign(crEnd.col - crStart.col);
		CRPair cr = crStart;
		cells.Add(cr);
		while (!(cr.row == crEnd.row && cr.col == crEnd.col))
		{
			cr.row += nRowStep;
			cr.col += nColStep;
			cells.Add(cr);
		}
		return cells;
	}

	List<BoardSpot> m_Spots;

	// Finds the board spots of the run.
	public void Build(Puzzle puzzle)
	{
		m_Spots = new List<BoardSpot>();
		foreach (CRPair cr in GetCells())
		{
			BoardSpot bs = puzzle.GetBoardSpot(cr);
			if (bs != null)
			{
				m_Spots.Add(bs);
			}
		}
	}

	// A conveyor belt carries each piece one cell along, the last one round to the start; onDone says whether any moved.
	public IEnumerator crMove(Puzzle puzzle, Action<bool> onDone)
	{
		bool bMoved = false;
		if (m_Type == eTypes.ConveyorBelt && m_Spots != null && m_Spots.Count > 1)
		{
			List<PuzzlePiece> pieces = m_Spots.ConvertAll(bs => bs.puzzlePiece);
			for (int i = 0; i < m_Spots.Count; i++)
			{
				PuzzlePiece piece = pieces[(i + m_Spots.Count - 1) % m_Spots.Count];
				m_Spots[i].puzzlePiece = piece;
				if (piece != null)
				{
					piece.transform.localPosition = m_Spots[i].localPosition;
					bMoved = true;
				}
			}
		}
		if (onDone != null)
		{
			onDone(bMoved);
		}
		yield break;
	}
}
