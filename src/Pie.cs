using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pie dish over a rectangle of board cells, which hold no pieces. Each match made next to the
/// pie puts a slice in it; when all m_Slices are in, the pie is ready, and tapping it serves it:
/// it counts toward a pie objective and blasts the spots around it, and it leaves the board
/// during the move's fill (TryDestroy), freeing its cells. A tap on a pie not yet ready only
/// shakes it until the move is over (TryReset) and costs no move.
/// </summary>
public class Pie
{
	public static List<Pie> pies { get; private set; }
	static ZEventBank ms_EventBank = null;

	PuzzleLevel.PieData m_Data;

	public CRBlock crBlock { get; private set; }
	public int slices { get; private set; }
	public int slicesNeeded { get { return m_Data.m_Slices; } }
	// Tapped while not ready; shaking until the move is over.
	public bool shaking { get; private set; }
	public bool isReady { get { return slices >= slicesNeeded; } }
	// Served this move and not yet reset or removed.
	public bool served { get; private set; }
	public bool destroyed { get; private set; }
	public GameObject view { get; private set; }

	public Pie(PuzzleLevel.PieData data)
	{
		m_Data = data;
		crBlock = new CRBlock(new CRPair[] { new CRPair(data.m_TopLeft), new CRPair(data.m_BottomRight) });
	}

	public static List<Pie> BuildAll(List<PuzzleLevel.PieData> dataList)
	{
		ClearAll();
		if (dataList != null)
		{
			foreach (PuzzleLevel.PieData data in dataList)
			{
				Pie pie = new Pie(data);
				pie.AddToBoard();
				pies.Add(pie);
			}
		}
		if (pies.Count > 0)
		{
			ms_EventBank = new ZEventBank(new[] {
				ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
				ZEventBank.Listener<PuzzleDestroyedEvent>(OnPuzzleDestroyedEvent),
			});
		}
		return pies;
	}

	public static void ClearAll()
	{
		if (ms_EventBank != null)
		{
			ms_EventBank.RemoveAll();
			ms_EventBank = null;
		}
		pies = new List<Pie>();
	}

	public static Pie GetPie(CRPair cr)
	{
		if (pies == null)
			return null;
		foreach (Pie pie in pies)
		{
			if (!pie.destroyed && pie.Contains(cr))
				return pie;
		}
		return null;
	}

	// Any pie served and still waiting to be reset or removed.
	public static bool AnyActive()
	{
		if (pies == null)
			return false;
		foreach (Pie pie in pies)
		{
			if (pie.served && !pie.destroyed)
				return true;
		}
		return false;
	}

	public static void TryResetAll()
	{
		if (pies == null)
			return;
		foreach (Pie pie in pies)
			pie.TryReset();
	}

	public static void TryDestroyAll()
	{
		if (pies == null)
			return;
		foreach (Pie pie in new List<Pie>(pies))
			pie.TryDestroy();
	}

	public bool Contains(CRPair cr)
	{
		return cr.row >= crBlock.min.row && cr.row <= crBlock.max.row &&
			cr.col >= crBlock.min.col && cr.col <= crBlock.max.col;
	}

	public bool IsNextTo(CRPair cr)
	{
		if (Contains(cr))
			return false;
		foreach (CRPair crCell in crBlock.cre)
		{
			if (Mathf.Abs(crCell.row - cr.row) + Mathf.Abs(crCell.col - cr.col) == 1)
				return true;
		}
		return false;
	}

	public bool AddSlice()
	{
		if (destroyed || served || isReady)
			return false;
		++slices;
		ZEventSystem.Raise(new PieEvent(PieEvent.eActions.newPiece));
		return true;
	}

	/// <summary>
	/// A tap on one of the pie's spots. Only a ready pie is served; returns true when it was,
	/// which makes the tap a move.
	/// </summary>
	public bool Clicked(BoardSpot bsTapped)
	{
		if (destroyed || served)
			return false;
		if (!isReady)
		{
			shaking = true;
			return false;
		}

		served = true;
		ZEventSystem.Raise(new PieEvent(PieEvent.eActions.destroyed));

		// Serving blasts every spot next to the pie as one scored hit.
		Puzzle puzzle = Puzzle.get;
		int nScoreID = puzzle.m_ScoreHandler.getID();
		Puzzle.HitInfo hitInfo = new Puzzle.HitInfo(0, null, 0.0f, true, false, false, true, nScoreID);
		foreach (BoardSpot bs in GetSpotsAround())
		{
			puzzle.HitBoardSpot(bs, hitInfo);
		}
		return true;
	}

	public List<BoardSpot> GetSpotsAround()
	{
		List<BoardSpot> spots = new List<BoardSpot>();
		CRPair cr = new CRPair();
		for (cr.row = crBlock.min.row - 1; cr.row <= crBlock.max.row + 1; ++cr.row)
		{
			for (cr.col = crBlock.min.col - 1; cr.col <= crBlock.max.col + 1; ++cr.col)
			{
				if (!IsNextTo(cr))
					continue;
				BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
				if (bs != null && !bs.offBoard)
					spots.Add(bs);
			}
		}
		return spots;
	}

	/// <summary>
	/// After the move: a pie tapped before it was ready stops shaking.
	/// </summary>
	public bool TryReset()
	{
		if (!shaking)
			return false;
		shaking = false;
		return true;
	}

	/// <summary>
	/// During the fill: a served pie leaves the board and its cells take pieces again.
	/// </summary>
	public bool TryDestroy()
	{
		if (!served || destroyed)
			return false;
		destroyed = true;
		served = false;
		foreach (CRPair cr in crBlock.cre)
		{
			BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
			if (bs != null && bs.pie == this)
				bs.pie = null;
		}
		if (view != null)
		{
			ZDestroy.Destroy(view);
			view = null;
		}
		Puzzle.get.MatchThree_RequestFill();
		return true;
	}

	void AddToBoard()
	{
		Puzzle puzzle = Puzzle.get;
		Vector3 vCenter = Vector3.zero;
		int nCells = 0;
		foreach (CRPair cr in crBlock.cre)
		{
			BoardSpot bs = puzzle.GetBoardSpot(cr);
			if (bs == null)
				continue;
			// The dish takes the cells: pieces built there before the pie are removed.
			bs.pie = this;
			if (bs.puzzlePiece != null)
			{
				bs.puzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
				bs.puzzlePiece.Die(false);
			}
			vCenter += bs.localPosition;
			++nCells;
		}
		view = new GameObject("Pie " + crBlock.min.row + "," + crBlock.min.col);
		view.transform.SetParent(puzzle.transform, false);
		if (nCells > 0)
		{
			view.transform.localPosition = vCenter / nCells;
		}
	}

	static void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		if (e.matchBlock == null || Puzzle.get == null)
			return;
		HashSet<BoardSpot> spots = e.matchBlock.ToHashSet(Puzzle.get);
		foreach (Pie pie in pies)
		{
			foreach (BoardSpot bs in spots)
			{
				if (bs != null && pie.IsNextTo(bs.coordinates))
				{
					pie.AddSlice();
					break;
				}
			}
		}
	}

	static void OnPuzzleDestroyedEvent(PuzzleDestroyedEvent e)
	{
		ClearAll();
	}
}
