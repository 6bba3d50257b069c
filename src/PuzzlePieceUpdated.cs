/// <summary>
/// Game event carrying an updated PuzzlePiece, which only the constructor can set.
/// </summary>
public class PuzzlePieceUpdated : ZGameEvent {
	public PuzzlePieceUpdated(PuzzlePiece Piece)
	{
		pp = Piece;
	}

	public PuzzlePiece pp
	{
		get;
		private set;
	}
}
