using UnityEngine;

// What part of the board is in play and on screen. A board taller than the view scrolls: only the
// active block of rows takes part in matches and hints.
public class PuzzleView
{
	public struct ViewSize
	{
		public int cols;
		public int rows;
		public Vector2 asVector { get { return new Vector2(cols, rows); } }
	}

	Puzzle m_Puzzle;

	public PuzzleView(Puzzle puzzle, int nViewRows)
	{
		m_Puzzle = puzzle;
		int nRows = Mathf.Clamp(nViewRows <= 0 ? puzzle.rows : nViewRows, 1, puzzle.rows);
		crViewSize = new ViewSize { cols = puzzle.cols, rows = nRows };
		// The view starts at the bottom of the board.
		SetActive(puzzle.rows - nRows);
	}

	public ViewSize crViewSize { get; private set; }
	public CRBlock crbActive { get; private set; }
	public bool isScrollableY { get { return crViewSize.rows < m_Puzzle.rows; } }
	public bool isScrolling { get; private set; }

	public void SetActive(int nTopRow)
	{
		nTopRow = Mathf.Clamp(nTopRow, 0, m_Puzzle.rows - crViewSize.rows);
		crbActive = new CRBlock(new CRPair[] { new CRPair(0, nTopRow), new CRPair(m_Puzzle.cols - 1, nTopRow + crViewSize.rows - 1) });
	}

	public bool IsInView(CRPair cr)
	{
		return crbActive.Contains(cr);
	}
}
