/// <summary>
/// Game event carrying a newly created PuzzlePiece, set only by the constructor.
/// </summary>
public class PuzzlePieceCreated : ZGameEvent {
	public PuzzlePieceCreated(PuzzlePiece Piece)
	{
		pp = Piece;
	}

	public PuzzlePiece pp
	{
		get;
		private set;
	}
}
