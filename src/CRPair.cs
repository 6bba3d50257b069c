using UnityEngine;
using System.Collections.Generic;

// A board coordinate. Row 0 is the top row of the level's map; rows grow downwards and columns to
// the right. As text (level data) a coordinate is "col:row", e.g. "3:5"; "3 5" and "3x5" also read.
public struct CRPair
{
	public int row;
	public int col;

	public enum eRelatives
	{
		notAdjacent,
		top,
		bottom,
		left,
		right,
		topRight,
		bottomRight,
		bottomLeft,
		topLeft,
	}

	public CRPair(int nCol, int nRow)
	{
		col = nCol;
		row = nRow;
	}

	public CRPair(string s)
	{
		col = 0;
		row = 0;
		if (string.IsNullOrEmpty(s))
		{
			return;
		}
		string[] parts = s.Trim().Split(new char[] { ':', ' ', 'x', 'X', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length >= 2)
		{
			int.TryParse(parts[0], out col);
			int.TryParse(parts[1], out row);
		}
	}

	public static readonly CRPair zero = new CRPair(0, 0);

	// The four sides, then the eight neighbours ordered top, top right, right, bottom right, bottom,
	// bottom left, left, top left.
	public static readonly List<CRPair> m_Sides = new List<CRPair>
	{
		new CRPair(0, -1), new CRPair(0, 1), new CRPair(-1, 0), new CRPair(1, 0),
	};

	public static readonly List<CRPair> m_Relatives = new List<CRPair>
	{
		new CRPair(0, -1), new CRPair(1, -1), new CRPair(1, 0), new CRPair(1, 1),
		new CRPair(0, 1), new CRPair(-1, 1), new CRPair(-1, 0), new CRPair(-1, -1),
	};

	public static CRPair GetRelative(eRelatives eRel)
	{
		switch (eRel)
		{
		case eRelatives.top:			return new CRPair(0, -1);
		case eRelatives.bottom:			return new CRPair(0, 1);
		case eRelatives.left:			return new CRPair(-1, 0);
		case eRelatives.right:			return new CRPair(1, 0);
		case eRelatives.topRight:		return new CRPair(1, -1);
		case eRelatives.bottomRight:	return new CRPair(1, 1);
		case eRelatives.bottomLeft:		return new CRPair(-1, 1);
		case eRelatives.topLeft:		return new CRPair(-1, -1);
		}
		return zero;
	}

	public int length2 { get { return row * row + col * col; } }

	// True for the eight neighbours, diagonals included.
	public bool IsAdjacent(CRPair cr)
	{
		int dc = Mathf.Abs(cr.col - col);
		int dr = Mathf.Abs(cr.row - row);
		return dc <= 1 && dr <= 1 && (dc + dr) > 0;
	}

	public bool IsOnDiagonal(CRPair cr)
	{
		return Mathf.Abs(cr.col - col) == Mathf.Abs(cr.row - row) && cr.col != col;
	}

	public static CRPair operator +(CRPair a, CRPair b) { return new CRPair(a.col + b.col, a.row + b.row); }
	public static CRPair operator -(CRPair a, CRPair b) { return new CRPair(a.col - b.col, a.row - b.row); }
	public static bool operator ==(CRPair a, CRPair b) { return a.row == b.row && a.col == b.col; }
	public static bool operator !=(CRPair a, CRPair b) { return !(a == b); }

	public override bool Equals(object obj)
	{
		return obj is CRPair && this == (CRPair)obj;
	}

	public override int GetHashCode()
	{
		return (row << 16) ^ (col & 0xffff);
	}

	public override string ToString()
	{
		return col + ":" + row;
	}
}
