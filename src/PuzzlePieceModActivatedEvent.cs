// Raised when a special piece goes off; nCount is how many it counts for, and eMatchingPieceType
// the colour it acts on (none when it acts on every colour).
public class PuzzlePieceModActivatedEvent : ZGameEvent
{
	public PuzzlePieceModActivatedEvent(PuzzlePiece pp, PuzzlePieceMod ppm, int nCount, PuzzlePiece.eMatchingPieceType eMatchingPieceType)
	{
		puzzlePiece = pp;
		puzzlePieceMod = ppm;
		count = nCount;
		matchingPieceType = eMatchingPieceType;
		modType = ppm != null ? ppm.m_Type : PuzzlePieceMod.eTypes.invalid;
	}

	public PuzzlePiece puzzlePiece { get; private set; }
	public PuzzlePieceMod puzzlePieceMod { get; private set; }
	public PuzzlePieceMod.eTypes modType { get; private set; }
	public int count { get; private set; }
	public PuzzlePiece.eMatchingPieceType matchingPieceType { get; private set; }
}
