// What a spot was built from: the weighted piece drawn, the resolved piece set it came from, the
// add-on mod tracker (if a mod came with it), and the piece prefab placed there.
public class BoardModsAndPiece
{
	public BoardModsAndPiece(PuzzlePieceSet.WeightedPiece wp, PieceSetData psd, PuzzleLevelData.AddonTracker aot)
	{
		weightedPiece = wp;
		pieceSetData = psd;
		addOn = aot;
		puzzlePiece = wp != null ? wp.prefab : null;
	}

	public BoardModsAndPiece(PuzzlePieceSet.WeightedPiece wp, PieceSetData psd) : this(wp, psd, null)
	{
	}

	public BoardModsAndPiece(PuzzlePieceSet.WeightedPiece wp) : this(wp, null, null)
	{
	}

	public PuzzlePieceSet.WeightedPiece weightedPiece { get; private set; }
	public PieceSetData pieceSetData { get; private set; }
	public PuzzleLevelData.AddonTracker addOn { get; set; }

	// The prefab of the piece to place.
	public PuzzlePiece puzzlePiece { get; set; }

	public PuzzlePieceSet.SpotSettings spot
	{
		get { return pieceSetData != null ? pieceSetData.spot : null; }
	}
}
