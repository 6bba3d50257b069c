// The moves of a round: the moves left, and counts of what was played. Raised on every change.
public class PuzzleMovesEvent : ZGameEvent
{
	public PuzzleMovesEvent(int nMoves)
	{
		movesLeft = nMoves;
		movesStart = nMoves;
	}

	public int movesStart { get; private set; }
	public int movesLeft { get; private set; }
	public int movesMade { get; private set; }
	public int movesBought { get; private set; }
	public int movesWithHint { get; private set; }
	public int taps { get; private set; }
	public int merges { get; private set; }
	public int piecesRemoved { get; set; }

	public void AddMoves(int nMoves)
	{
		movesLeft += nMoves;
		movesBought += nMoves;
		ZEventSystem.Raise(this);
	}

	public void IncMoveCount()
	{
		++movesMade;
		if (movesLeft > 0)
		{
			--movesLeft;
		}
		ZEventSystem.Raise(this);
	}

	public void IncMoveWithHint()
	{
		++movesWithHint;
	}

	public void IncTapCount()
	{
		++taps;
	}

	public void IncMergeCount()
	{
		++merges;
	}
}
