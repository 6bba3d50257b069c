/*
 * Wraps the base special-piece hit in HoldFill(true) and HoldFill(false), so fill is held until
 * the base hit coroutine completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SPDoubleBomb : SpecialPiece
{
	
	protected override IEnumerator crHitSpecialPiece(BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bReuse, Puzzle.HitInfo hitInfo)
	{
		pp.HoldFill(true);
		yield return base.crHitSpecialPiece(bs, pp, ppm, puzzle, bReuse, hitInfo);
		pp.HoldFill(false);
	}	
}
