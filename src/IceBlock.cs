using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A block of ice frozen over a rectangle of board cells. Each match made on or next to the block
/// takes one hit off it (one per match, however many of its pieces touch the ice), and so does a
/// special piece's hit on one of its spots (once per hit ID). At zero hits the ice breaks and frees
/// its cells. Ice over a cake, a board reveal or a dropper's way adds its hits to what the
/// objective still needs (PuzzleLevelData.CalcMicroEventsLeft), and an ice objective counts the
/// blocks broken.
/// </summary>
public class IceBlock
{
	public static List<IceBlock> iceBlocks { get; private set; }
	static ZEventBank ms_EventBank = null;

	int m_nLastHitID = int.MinValue;

	public CRBlock crBlock { get; private set; }
	public int hitsLeft { get; private set; }
	public GameObject view { get; private set; }
	public bool broken { get { return hitsLeft <= 0; } }

	public IceBlock(PuzzleLevel.IceBlockData data)
	{
		crBlock = new CRBlock(new CRPair[] { new CRPair(data.m_TopLeft), new CRPair(data.m_BottomRight) });
		hitsLeft = Mathf.Max(1, data.m_Hits);
	}

	/// <summary>
	/// Freezes every block of the level onto the board. Blocks of an earlier round are dropped.
	/// </summary>
	public static List<IceBlock> BuildAll(List<PuzzleLevel.IceBlockData> dataList)
	{
		ClearAll();
		iceBlocks = new List<IceBlock>();
		if (dataList == null)
		{
			return iceBlocks;
		}

		foreach (PuzzleLevel.IceBlockData data in dataList)
		{
			IceBlock ib = new IceBlock(data);
			ib.AddToBoard();
			iceBlocks.Add(ib);
		}

		if (iceBlocks.Count > 0)
		{
			ms_EventBank = new ZEventBank(new[] {
				ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
				ZEventBank.Listener<PuzzleDestroyedEvent>(OnPuzzleDestroyedEvent),
			});
		}
		return iceBlocks;
	}

	public static void ClearAll()
	{
		if (ms_EventBank != null)
		{
			ms_EventBank.RemoveAll();
			ms_EventBank = null;
		}
		iceBlocks = new List<IceBlock>();
	}

	public static IceBlock GetIceBlock(CRPair cr)
	{
		if (iceBlocks == null)
			return null;
		foreach (IceBlock ib in iceBlocks)
		{
			if (ib.Contains(cr))
				return ib;
		}
		return null;
	}

	public bool Contains(CRPair cr)
	{
		return cr.row >= crBlock.min.row && cr.row <= crBlock.max.row &&
			cr.col >= crBlock.min.col && cr.col <= crBlock.max.col;
	}

	/// <summary>
	/// On the block or sharing a side with one of its cells.
	/// </summary>
	public bool IsOnOrNextTo(CRPair cr)
	{
		foreach (CRPair crCell in crBlock.cre)
		{
			int nDist = Mathf.Abs(crCell.row - cr.row) + Mathf.Abs(crCell.col - cr.col);
			if (nDist <= 1)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Takes one hit. Hits sharing an ID (one special piece's blast over several ice cells) count
	/// once. Returns true when the hit was taken.
	/// </summary>
	public bool Hit(int nHitID)
	{
		if (broken || nHitID == m_nLastHitID)
		{
			return false;
		}
		m_nLastHitID = nHitID;

		--hitsLeft;
		ZEventSystem.Raise(new IceBlockEvent(this, IceBlockEvent.eActions.hit));
		if (hitsLeft <= 0)
		{
			Break();
		}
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
			bs.boardCell.iceBlock = this;
			vCenter += bs.localPosition;
			++nCells;
		}

		view = new GameObject("IceBlock " + crBlock.min.row + "," + crBlock.min.col);
		view.transform.SetParent(puzzle.transform, false);
		if (nCells > 0)
		{
			view.transform.localPosition = vCenter / nCells;
		}
	}

	void Break()
	{
		Puzzle puzzle = Puzzle.get;
		foreach (CRPair cr in crBlock.cre)
		{
			BoardSpot bs = puzzle != null ? puzzle.GetBoardSpot(cr) : null;
			if (bs != null && bs.boardCell.iceBlock == this)
			{
				bs.boardCell.iceBlock = null;
			}
		}
		iceBlocks.Remove(this);
		if (view != null)
		{
			ZDestroy.Destroy(view);
			view = null;
		}
		ZEventSystem.Raise(new IceBlockEvent(this, IceBlockEvent.eActions.destroyed));

		// The freed cells can take pieces again.
		if (puzzle != null)
		{
			puzzle.MatchThree_RequestFill();
		}
	}

	static int ms_nNextMatchHitID = -1;

	static void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		if (e.matchBlock == null || Puzzle.get == null)
		{
			return;
		}
		// Each match is its own hit; match hits count down from -1 so they never meet a hit
		// ID from HitInfo.CreateHitID.
		int nHitID = ms_nNextMatchHitID--;
		HashSet<BoardSpot> spots = e.matchBlock.ToHashSet(Puzzle.get);
		foreach (IceBlock ib in new List<IceBlock>(iceBlocks))
		{
			foreach (BoardSpot bs in spots)
			{
				if (bs != null && ib.IsOnOrNextTo(bs.coordinates))
				{
					ib.Hit(nHitID);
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
