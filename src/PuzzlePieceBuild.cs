public class PuzzlePieceBuild : ZGameEvent {
	// Processing a piece added event happens for pieces that were just added to the board and have
	// had a few frames to fall/appear

	public PuzzlePieceBuild(PuzzlePiece Piece)
	{
		pp = Piece;
	}
	
	/// <summary>
	/// Set only by the constructor; listeners can read it but not change it.
	/// </summary>
	public PuzzlePiece pp
	{
		get;
		private set;
	}
}
