public class PuzzlePieceReplaced : ZGameEvent {
	// Processing a piece replaced event happens for pieces that were just added to the board and have
	// had a few frames to fall/appear

	public PuzzlePieceReplaced(PuzzlePiece piece)
	{
		pp = piece;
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
