using UnityEngine;
using System.Collections.Generic;

// The rectangle of board coordinates spanned by a set of corners, min top left, max bottom right.
public class CRBlock
{
	public CRPair min { get; private set; }
	public CRPair max { get; private set; }

	public CRBlock(CRPair[] acr)
	{
		CRPair crMin = acr[0];
		CRPair crMax = acr[0];
		foreach (CRPair cr in acr)
		{
			crMin = new CRPair(Mathf.Min(crMin.col, cr.col), Mathf.Min(crMin.row, cr.row));
			crMax = new CRPair(Mathf.Max(crMax.col, cr.col), Mathf.Max(crMax.row, cr.row));
		}
		min = crMin;
		max = crMax;
	}

	public int cols { get { return max.col - min.col + 1; } }
	public int rows { get { return max.row - min.row + 1; } }
	public int cellCount { get { return cols * rows; } }

	// Cells in row order from the top left.
	public CRPair this[int i]
	{
		get { return new CRPair(min.col + i % cols, min.row + i / cols); }
	}

	public IEnumerable<CRPair> cre
	{
		get
		{
			for (int i = 0; i < cellCount; ++i)
			{
				yield return this[i];
			}
		}
	}

	public bool Contains(CRPair cr)
	{
		return cr.col >= min.col && cr.col <= max.col && cr.row >= min.row && cr.row <= max.row;
	}

	public bool IsOverlapping(CRBlock other)
	{
		return other != null && other.min.col <= max.col && other.max.col >= min.col && other.min.row <= max.row && other.max.row >= min.row;
	}
}
