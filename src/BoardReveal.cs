using UnityEngine;

/// <summary>
/// An item hidden under the board's covers (blocks, jelly, cases) on a rectangle of cells. It is
/// revealed when no covered spot is left over it and no ice lies on it.
/// </summary>
public class BoardReveal
{
	public enum Type
	{
		Small,
		Tall,
		Wide,
		Large,
	}

	public BoardReveal(Type eType, CRBlock crb)
	{
		type = eType;
		m_pCRBLocation = crb;
	}

	public Type type { get; private set; }
	public CRBlock m_pCRBLocation { get; private set; }
	public GameObject view { get; set; }
	public bool revealed { get; private set; }

	/// <summary>
	/// Covers still to clear over the item.
	/// </summary>
	public int hitsLeft
	{
		get
		{
			if (revealed)
				return 0;
			int n = 0;
			foreach (CRPair cr in m_pCRBLocation.cre)
			{
				BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
				if (bs != null)
					n += bs.m_Block + bs.m_Jelly + bs.m_Case;
			}
			return n;
		}
	}

	public bool CanReveal()
	{
		if (revealed || hitsLeft > 0)
			return false;
		foreach (CRPair cr in m_pCRBLocation.cre)
		{
			BoardSpot bs = Puzzle.get.GetBoardSpot(cr);
			if (bs != null && bs.isInIceBlock)
				return false;
		}
		return true;
	}

	public void Reveal()
	{
		revealed = true;
		if (view != null)
			view.SetActive(true);
	}
}
