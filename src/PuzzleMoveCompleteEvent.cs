// Raised at the end of a move that changed the board; the score of everything the move broke,
// cascades included, is added to it as it is flushed.
public class PuzzleMoveCompleteEvent : ZGameEvent
{
	public PuzzleMoveCompleteEvent(int nChainLength, bool bChainQualified, int nPotentialMatches)
	{
		chainLength = nChainLength;
		chainQualified = bChainQualified;
		potentialMatches = nPotentialMatches;
	}

	public int chainLength { get; private set; }
	public bool chainQualified { get; private set; }
	public int potentialMatches { get; private set; }
	public int moveTotalScore { get; private set; }

	public void AddScore(int nScore)
	{
		moveTotalScore += nScore;
	}
}
