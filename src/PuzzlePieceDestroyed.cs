/// <summary>
/// Game event for a removed PuzzlePiece, with its type marking normal, burned or replaced removal.
/// </summary>
public class PuzzlePieceDestroyed : ZGameEvent {
	public enum types
	{
		normal,
		burned,
		replaced
	}

	public PuzzlePieceDestroyed(PuzzlePiece Piece, types t)
	{
		pp = Piece;
		type = t;
	}

	public PuzzlePiece pp
	{
		get;
		private set;
	}

	public types type
	{
		get;
		private set;
	}
}
