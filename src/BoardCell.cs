using System.Collections.Generic;

// The fill structure of one board coordinate: which cells feed it from above and which it feeds
// below. Pieces fall from parents to children; a fill point makes new pieces; a pass-through cell
// (a gap in the board) holds none but lets them fall through.
public class BoardCell
{
	// Reading past the end gives null, so the first child of a bottom cell is null.
	public class CellList : List<BoardCell>
	{
		public new BoardCell this[int i]
		{
			get { return (i >= 0 && i < Count) ? base[i] : null; }
		}
	}

	public BoardCell(BoardSpot bs)
	{
		boardSpot = bs;
		fillParents = new CellList();
		fillChildren = new CellList();
	}

	public BoardSpot boardSpot { get; private set; }
	public CRPair coordinates { get { return boardSpot.coordinates; } }
	public CellList fillParents { get; private set; }
	public CellList fillChildren { get; private set; }
	public bool isFillPoint { get; set; }
	public bool passThru { get; set; }
	public bool isBasket { get; set; }
	public IceBlock iceBlock { get; set; }
	// Cells something else (a path exit, a transport) keeps filled; they make no pieces and pass
	// none down while above zero.
	public int customFilled { get; set; }

	// The cell this one takes pieces from, skipping the pass-through cells above it.
	public BoardCell sourceParent
	{
		get
		{
			BoardCell bc = fillParents[0];
			while (bc != null && bc.passThru)
			{
				bc = bc.fillParents[0];
			}
			return bc;
		}
	}

	public void AddChild(BoardCell bc)
	{
		if (bc == null || fillChildren.Contains(bc))
		{
			return;
		}
		fillChildren.Add(bc);
		bc.fillParents.Add(this);
	}

	public void ClearParents()
	{
		foreach (BoardCell bc in fillParents)
		{
			bc.fillChildren.Remove(this);
		}
		fillParents.Clear();
	}

	public void ClearChildren()
	{
		foreach (BoardCell bc in fillChildren)
		{
			bc.fillParents.Remove(this);
		}
		fillChildren.Clear();
	}
}
