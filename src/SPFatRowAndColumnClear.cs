/*
 * Clears a wide row and a wide column around the hit spot as two separate destruction passes.
 * crHitSpecialPiece raises the activation event, hides the piece unless it is reused, and holds
 * fill. It then runs crHitRow and crHitColumn in the order m_TriggerRowFirst picks, with an
 * optional delay between them. Each pass plays its own clear effect, waits that effect's duration,
 * and builds a destination list for the puzzle's destruction processing. Fill is released before
 * crWaitForDestroy runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SPFatRowAndColumnClear : SpecialPiece
{
	/// <summary>
	/// Seconds waited between the two clears; zero or a negative value skips the wait.
	/// </summary>
	public float m_DelayBetweenClears;
	public bool m_TriggerRowFirst;
	
	protected override IEnumerator crHitSpecialPiece(BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bReuse, Puzzle.HitInfo hitInfo)
	{
		ZEventSystem.Raise(new PuzzlePieceModActivatedEvent(pp, ppm, 1, PuzzlePiece.eMatchingPieceType.none));

		if (!bReuse && pp != null)
		{
			ppm.SetTriggered(false);
			pp.StopAllAnims(PuzzlePiece.eAnimLayers.piece);
			pp.PlayAnim(puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_hideAnimClip, true, PuzzlePiece.eAnimLayers.all, false);
			pp.m_DieMode = PuzzlePiece.eDieModes.silent;
			this.transform.localScale = Vector3.zero;
		}
		
		// Frosting applies if either the hit spreads it or the spot is already frosted, and both
		// passes use this same value.
		bool bFrosted = hitInfo.m_bSpreadFrosting || bs.frosted;
		
		if (pp != null)
		{
			pp.HoldFill(true);
		}
		
		if (m_TriggerRowFirst)
		{
			yield return StartCoroutine(crHitRow(hitInfo.m_nHitID, bs, pp, ppm, puzzle, hitInfo.m_bFromUserMatch, bFrosted));

			if (m_DelayBetweenClears > 0f)
			{
				yield return new WaitForSeconds(m_DelayBetweenClears);
			}

			// The round counter is bumped between passes, and the second pass gets a fresh hit ID
			// while the first keeps the incoming one, so the two clears count as separate hits.
			puzzle.destructionRound++;
			
			yield return StartCoroutine(crHitColumn(Puzzle.HitInfo.CreateHitID(), bs, pp, ppm, puzzle, hitInfo.m_bFromUserMatch, bFrosted));
		}
		else
		{
			yield return StartCoroutine(crHitColumn(hitInfo.m_nHitID, bs, pp, ppm, puzzle, hitInfo.m_bFromUserMatch, bFrosted));
			
			if (m_DelayBetweenClears > 0f)
			{
				yield return new WaitForSeconds(m_DelayBetweenClears);
			}
			
			puzzle.destructionRound++;
			
			yield return StartCoroutine(crHitRow(Puzzle.HitInfo.CreateHitID(), bs, pp, ppm, puzzle, hitInfo.m_bFromUserMatch, bFrosted));
		}
	
		if (pp != null)
		{
			pp.HoldFill(false);
		}

		yield return StartCoroutine(crWaitForDestroy(ppm, puzzle, bReuse));
	}
	
	private IEnumerator crHitRow(int nHitID, BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bUserTriggered, bool bFrosted)
	{
		// The row effect plays and its duration elapses before the activate effect and the
		// destruction list are built, so the visual leads the clearing.
		int scoreID = getScoreID(pp);
		puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_RowClearEffect.PlayPieceEffect(pp, null, null, null);

		yield return new WaitForSeconds(puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_RowClearEffect.m_duration);
		
		puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_ActivateEffect.PlayPieceEffect(pp, null, null, null);

		PuzzlePieceMod.DestList destList = new PuzzlePieceMod.DestList(ppm);
		destList.scoreSetID = scoreID;
		destList.color = pp.m_FXColor;
		destList.frosted = bFrosted;
		
		PuzzlePieceMod.BuildFatRowClear(bs, destList, 1);
		// The user-match flag is passed for both user-triggered arguments of
		// ProcessDestructionList.
		yield return StartCoroutine(puzzle.ProcessDestructionList(nHitID, destList, bUserTriggered, bUserTriggered, m_effects.m_HitPieceEffect));
	}
	
	private IEnumerator crHitColumn(int nHitID, BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bUserTriggered, bool bFrosted)
	{
		int scoreID = getScoreID(pp);
		puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_ColumnClearEffect.PlayPieceEffect(pp, null, null, null);
		
		yield return new WaitForSeconds(puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_ColumnClearEffect.m_duration);

		puzzle.puzzleLevelGameRes.m_SpecialPieceInfo.m_FatRowAndColumnClear.m_ActivateEffect.PlayPieceEffect(pp, null, null, null);

		PuzzlePieceMod.DestList destList = new PuzzlePieceMod.DestList(ppm);
		destList.scoreSetID = scoreID;
		destList.color = pp.m_FXColor;
		destList.frosted = bFrosted;

		PuzzlePieceMod.BuildFatColClear(bs, destList, 1);
		yield return StartCoroutine(puzzle.ProcessDestructionList(nHitID, destList, bUserTriggered, bUserTriggered, m_effects.m_HitPieceEffect));
	}
}
