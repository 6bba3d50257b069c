/*
 * Resolves a player's move on a match-three board and then refills the board until it settles.
 * MatchThree_CalcTouchInfo sorts a touched pair into a new selection, a merge, or a swap to be
 * checked, and stores the result in touch info. MatchThree_crFinishMove drives the move:
 * crHandleMoveComplete runs a tap trigger, a combo, a swap, or a swap-back, and
 * MatchThree_crFillAndWait then runs MatchThree_crRunFill. That fill repeats its stages until none
 * of them reports work through shared flags such as m_bSpotsHit and m_bFillDone.
 * MatchThree_crFillWatcher is a separate endless coroutine that turns each m_bRequestFill into one
 * BuildFill call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class Puzzle : MonoBehaviour
{
	/// <summary>
	/// Rules are checked in order. An unselectable or null pTest leaves every flag false. No first
	/// piece, the same piece, or a piece that is not adjacent marks pTest as a valid new first
	/// piece. Only a neighbour that is adjacent and not diagonal goes on to the merge,
	/// free-chaining and analyzer checks.
	/// </summary>
	private void MatchThree_CalcTouchInfo(
		PuzzlePiece pTest, PuzzlePiece pFirst, out STouchInfo pTouchInfo)
	{
		// All flags start false, so any early return that sets nothing means the touch is ignored.
		pTouchInfo = new STouchInfo(false, false, false, false);

		if (pTest == null || !pTest.IsSelectable)
		{
			// nothing selected.
			return;
		}

		if (pFirst == null)
		{
			// after first piece.
			pTouchInfo.m_bValidPiece = true;
			pTouchInfo.m_bFirst = true;
			return;
		}

		if (pTest == pFirst)
		{
			// same piece.
			pTouchInfo.m_bValidPiece = true;
			pTouchInfo.m_bFirst = true;
			return;
		}

		CRPair pairTest = pTest.coordinates;
		if (!pairTest.IsAdjacent(pFirst.coordinates))
		{
			// not adjacent.
			pTouchInfo.m_bValidPiece = true;
			pTouchInfo.m_bFirst = true;
			return;
		}

		// A piece that passes the adjacency test but lies on a diagonal also restarts the
		// selection, so only orthogonal neighbours can form a move.
		if (pTest.coordinates.IsOnDiagonal(pFirst.coordinates))
		{
			pTouchInfo.m_bValidPiece = true;
			pTouchInfo.m_bFirst = true;
			return;
		}

		pTouchInfo.m_bValidPiece = true;

		// A merge needs either piece to be match-all, or both to be combo pieces. Either piece
		// being no-combos vetoes it. If this fails, or either piece is nonmatching, the code falls
		// through to the normal move checks.
		bool bPotentialMerge = pTest.IsMatchAllPiece || pFirst.IsMatchAllPiece ||
			(pTest.IsComboPiece && pFirst.IsComboPiece);
		bPotentialMerge &= !pTest.IsNoCombosPiece && !pFirst.IsNoCombosPiece;
		if (bPotentialMerge)
		{
			PuzzlePiece.eMatchingTypes eTypeTest = pTest.m_MatchingType;
			PuzzlePiece.eMatchingTypes eTypeFirst = pFirst.m_MatchingType;
			if (eTypeTest != PuzzlePiece.eMatchingTypes.nonmatching &&
				eTypeFirst != PuzzlePiece.eMatchingTypes.nonmatching)
			{
				pTouchInfo.m_bValidMove = true;
				pTouchInfo.m_bMergeMove = true;
				return;
			}
		}

		if (get.freeChaining)
		{
			// if free chaining, no qualifications needed.
			pTouchInfo.m_bValidMove = true;
			return;
		}
		// On untimed levels with an active event collection, the event's move-drop figures are
		// reset from movesLeft before the analyzer is queried.
		if (GameEventManager.get.activeEvent != null && GameEventManager.get.activeEvent.m_CustomCollection != null && !puzzleLevelData.isTimed)
		{
			GameEventManager.get.activeEvent.m_CustomCollection.ResetMoveDropCalculations(movesEvent.movesLeft);
		}

		MatchThree.CBoardAnalyzer pChecker = MatchThree_GetBoardAnalyzer();
		// The analyzer decides whether swapping the first and test coordinates produces a move.
		// Its answer becomes m_bValidMove, which crHandleMoveComplete reads later through
		// m_pLastTouchInfo.
		pTouchInfo.m_bValidMove = pChecker.HasMove(pFirst.coordinates, pTest.coordinates, null);
	}

	/// <summary>
	/// Counts a failed input. The failed-input tutorial starts once, when the count reaches
	/// m_FailedInputToFTUE on a tutorial level with no tutorial already active. A successful swap
	/// clears both the count and the shown flag, so the tutorial can appear again later.
	/// </summary>
	private void InvalidMove()
	{
		++m_nFailedInputCount;
		if (m_nFailedInputCount >= m_FailedInputToFTUE && !m_ShownFailedInputFTUE && !activeFTUE && isFTUE)
		{
			this.StartCoroutine(crFTUE(m_FailedInputFTUE));
			m_ShownFailedInputFTUE = true;
		}
	}


	// main logic: finishing a move.
	private IEnumerator MatchThree_crFinishMove()
	{
		// Re-entry guard: a move that is already finishing, a powerup in progress, or a running
		// cascade makes this call do nothing. m_bFinishingMove then stays set until the end of
		// this coroutine.
		if (m_bFinishingMove || m_PowerupInProgress)
		{
			yield break;
		}

		if (isCascading)
		{
			yield break;
		}

		m_bFinishingMove = true;

		m_holdSelectEffectInstance.Destroy();

		// Input stays held for the whole resolution. It is only re-enabled after CheckRoundOver,
		// and only if the round is not suspended.
		HoldInput(m_GameHold);


		// Only a qualifying chain is compared with the current hint, using its first and last
		// spots.
		if (selectedList.qualifyingChain)
		{
			bool bMoveMatchesHint = hintManager.DoesMoveMatchHint(selectedList.first.boardSpot, selectedList.last.boardSpot);
			if (bMoveMatchesHint)
			{
				movesEvent.IncMoveWithHint();
			}
		}
		// moveCompleteEvent is a shared field. crHandleMoveComplete reads chainLength and
		// chainQualified from it, and its moveTotalScore decides below whether a refill is needed.
		moveCompleteEvent = new PuzzleMoveCompleteEvent(selectedList.Count,
														selectedList.qualifyingChain, m_pBoardAnalyzer.potentialMatchCount);
		yield return this.StartCoroutine(MatchThree_crHandleMoveComplete());

		selectedList.Clear();

		// A refill runs only if something changed: a score, queued post-move work, pending or
		// post-cascade special pieces, or spots hit. Otherwise the coroutine goes straight to the
		// round check.
		if (moveCompleteEvent.moveTotalScore > 0 || m_PostMoveQueue.Count > 0 ||
			m_pPendingPieces.Count > 0 || m_pPostCascadePendingPieces.Count > 0 ||
			m_bSpotsHit)
		{
			hintManager.ClearAndDisableHints();

			// always refill and redraw if scored or if spots were hit.
			yield return this.StartCoroutine(MatchThree_crFillAndWait(PuzzleLevel.MatchBuilder.eTypes.fill, true));
			MatchThree_RefreshBestPathFollowerPaths();
			yield return this.StartCoroutine(crCheckShuffle(false));
			MatchThree_TryResetPies();

			// The event is raised after the fill, the path refresh and the shuffle check, so
			// listeners see the settled board.
			ZEventSystem.Raise(moveCompleteEvent);

			if (m_pBossManager != null)
			{
				while (!m_pBossManager.IsMoveDone())
				{
					yield return null;
				}
			}
			// The boss wait comes before potential moves are rebuilt, so the moves reflect any
			// boss changes.
			BuildPotentialMoves(3);
		}

		moveCompleteEvent = null;

		CheckRoundOver();

		if (!roundSuspended)
		{
			EnableInput(m_GameHold);
		}

		hintManager.EnableHintStart(true);
		hintManager.EnableOrderReminderStart(true);

		// let powerups know we're done.
		m_bFinishingMove = false;

		if (m_puzzleHints != null)
		{
			yield return this.StartCoroutine(m_puzzleHints.crPlayHints());
		}
		// Forces a full garbage collection at the end of every move.
		System.GC.Collect();
	}
	
	/// <summary>
	/// Waits for any conveyor movement and then handles three cases. A single-piece chain fires a
	/// tap trigger. A qualifying chain resolves a two-piece swap or merge. Anything else counts as
	/// failed input.
	/// </summary>
	private IEnumerator MatchThree_crHandleMoveComplete()
	{
		while (conveyorMoving)
		{
			yield return null;
		}

		if (moveCompleteEvent.chainLength == 1)
		{
			PuzzlePiece ppPiece = selectedList.first;
			PuzzlePieceMod ppm = ppPiece.specialPieceLogicMod;	// capture this because it's the only way to un-tap it after success or fail.
			if (ppm != null)
			{
				PuzzlePieceMod.eTypes eType = ppm.m_Type;
				PuzzleLevelGameRes.SpecialPieceSettings pieceSettings = puzzleLevelGameRes.m_SpecialPieceInfo.GetSettings(eType);
				// Only special pieces whose settings mark them tap-to-activate react to a single
				// tap. Any other single tap does nothing here.
				if (pieceSettings != null && pieceSettings.m_TapToActivate)
				{
					yield return StartCoroutine(MatchThree_crExecuteTapTrigger(ppPiece));
				}
			}
		}
		else if (moveCompleteEvent.chainQualified)
		{
			float fTime = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapTime;
			float fScaleDelta = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapScale;
			int nSpins = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapSpins;

			// Only a two-piece chain is swapped. A qualifying chain of any other length reaches
			// the yield below with no effect.
			if (selectedList != null && selectedList.Count == 2)
			{
				PuzzlePiece oFrom = selectedList.first;
				PuzzlePiece oTo = selectedList.last;
				CRPair oFromCoord = oFrom.coordinates;
				CRPair oToCoord = oTo.coordinates;

				// For an invalid move, MultiSwapTo(oFrom, oTo) is called twice. The first call
				// animates the pieces into each other's spots and the second brings them back,
				// each waited out on anyMoving.
				if (!m_pLastTouchInfo.m_bValidMove)
				{
					// if an invalid move, only swap back.
					selectedList.Clear();
					ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.swapReturn));
					puzzleLevelGameRes.m_SwapSettings.m_SwapEffect.PlayPieceEffect(oFrom, null, null, null);

					// swap back...
					PuzzlePiece.MultiSwapTo(oFrom, oTo);
					oFrom.SwapToCR(false, fTime, nSpins, true, fScaleDelta);
					oTo.SwapToCR(false, fTime, nSpins, false, -fScaleDelta);
					// The do-while yields at least one frame, even if the movement has not
					// registered yet.
					do
					{
						yield return null;
					}
					while (anyMoving);
					PuzzlePiece.MultiSwapTo(oFrom, oTo);
					oFrom.SwapToCR(false, fTime, nSpins, true, fScaleDelta, false);
					oTo.SwapToCR(false, fTime, nSpins, false, -fScaleDelta, false);
					do
					{
						yield return null;
					}
					while (anyMoving);
					
					ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.failed));
					
					//this happens below as well, but to prevent the reset & failed signal getting to the FTUEController before the FTUE is called
					//(which would cancel any cr invoked in the current update loop), we do it earlier as well.
					++m_nFailedInputCount;
					if (m_nFailedInputCount >= m_FailedInputToFTUE && !m_ShownFailedInputFTUE && !activeFTUE && isFTUE) {
						this.StartCoroutine(crFTUE(m_FailedInputFTUE));
						m_ShownFailedInputFTUE = true;
					}
					yield break;
				}

				m_nFailedInputCount = 0;		// if we succeed, reset this
				m_ShownFailedInputFTUE = false;	// if failed input resets then we can see it again

				// Moves are counted only for valid swaps and merges, never for swap-backs.
				movesEvent.IncMoveCount();

				// if a valid move, complete the swap, activate balloons, etc.
				selectedList.Activate();
				selectedList.CompleteAndClear();

				// m_bMergeMove comes from the last touch info and sends the move to the combo path
				// instead of a plain swap.
				if (m_pLastTouchInfo.m_bMergeMove)
				{
					yield return StartCoroutine(MatchThree_crExecuteCombo(oFrom, oTo));
					// level end stuff handled in click up.
				}
				else
				{
					ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.swap));

					// if a real match, effect then complete the swap and move on.
					puzzleLevelGameRes.m_SwapSettings.m_SwapEffect.PlayPieceEffect(oFrom, null, null, null);

					// MultiSwapTo handles swapping logical boardspot <--> piece relationships.
					PuzzlePiece.MultiSwapTo(oFrom, oToCoord, oTo, oFromCoord);
					// The four-argument MultiSwapTo gives each piece its target coordinate
					// explicitly. The final false argument to SwapToCR matches the return leg of
					// the swap-back above.
					oFrom.SwapToCR(false, fTime, nSpins, true, fScaleDelta, false);
					oTo.SwapToCR(false, fTime, nSpins, false, -fScaleDelta, false);
					do
					{
						yield return null;
					}
					while (anyMoving);

					ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.completed));

					// The swap's two coordinates are passed to the spot-hit pass, so the hits come
					// from this swap.
					MatchThree_TryHitSpots(new MatchThree.CSwapInfo(oFromCoord, oToCoord), -1);
				}

				// Runs after either a merge or a plain swap.
				MatchThree_BreakPieces();
			}

		    yield return null;
		}
		else
		{
			// A failed input is counted unless a full powerup sequence is running.
			if (!m_FullPowerupSequenceInProgress)
			{
				InvalidMove();
			}
		}
		yield break;
	}


	/// <summary>
	/// A tap costs a move unless m_NoMovesForTap is set, and always counts as a tap. The tapped
	/// piece gets a fresh score-set id and a forced hit. That hit spreads frosting only if the
	/// piece's spot is frosted.
	/// </summary>
	private IEnumerator MatchThree_crExecuteTapTrigger(PuzzlePiece pp)
	{
		if (!puzzleLevelGameRes.m_SwapSettings.m_NoMovesForTap)
        {
			movesEvent.IncMoveCount();
		}
		movesEvent.IncTapCount();

		bool bSpreadFrosting = false;
		BoardSpot bs = pp.boardSpot;
		if (bs != null)
		{
			if (bs.frosted)
			{
				bSpreadFrosting = true;
			}
		}
		TapHintHand hint = pp.GetComponentInChildren<TapHintHand>();
		if (hint != null)
		{
			hint.disableTap();
		}

		pp.presetScoreSetID = m_ScoreHandler.getID();

		bool FORCE_HIT = true;
		HitInfo hitInfo = new HitInfo(0, null, 0.0f, 
                                        FORCE_HIT, false, bSpreadFrosting, true, pp.presetScoreSetID);
		hitInfo.m_bFromUserMatch = true;
		HitPuzzlePiece(pp, hitInfo);

		// Wait for spot hit to finish
		yield return this.StartCoroutine(crWaitForBoardSpotHits());

		// Setting m_bSpotsHit makes crFinishMove refill after the tap.
		m_bSpotsHit = true;
		yield break;
	}

	/// <summary>
	/// Records each piece's matching type, mod type and build-on-merge layer before the pieces die.
	/// It then animates the swap out, followed by pTo returning alone at 1.5 times the swap time,
	/// and finally replaces or keeps a piece at bsTo and hits it. Both pieces share one score-set
	/// id, so their scoring is grouped.
	/// </summary>
	private IEnumerator MatchThree_crExecuteCombo(PuzzlePiece pFrom, PuzzlePiece pTo)
	{
		movesEvent.IncMergeCount();

		int scoreID = m_ScoreHandler.getID();

		pFrom.presetScoreSetID = scoreID;
		pTo.presetScoreSetID = scoreID;
		
		PuzzlePiece pMergeTypePiece = MatchThree_GetMergeTypePiece(pFrom, pTo);
		PuzzlePiece pOtherPiece = (pFrom == pMergeTypePiece) ? pTo : pFrom;

		PuzzlePieceMod pMergeTypeMod = pMergeTypePiece.specialPieceLogicMod;
		PuzzlePieceMod pOtherPieceMod = pOtherPiece.specialPieceLogicMod;

		PuzzlePiece.eMatchingPieceType destroyedByPieceType = pMergeTypePiece.m_MatchingPieceType;
		PuzzlePiece.eMatchingPieceType destroyedByPieceType2 = pOtherPiece.m_MatchingPieceType;
		PuzzlePieceMod.eTypes destroyedByPieceMod = PuzzlePieceMod.eTypes.invalid;
		PuzzlePieceMod.eTypes destroyedByPieceMod2 = PuzzlePieceMod.eTypes.invalid;
		int destroyedByPieceModCount = 0;
		int destroyedByPieceModCount2 = 0;
		PuzzlePieceBuildOnMerge buildOnMerge = pMergeTypePiece.GetBuildOnMerge();
		PuzzlePieceBuildOnMerge buildOnMergeOther = pOtherPiece.GetBuildOnMerge();
		if(pMergeTypeMod)
		{
			destroyedByPieceMod = pMergeTypeMod.m_Type;
			if(buildOnMerge != null)
			{

				// The counters start at zero, so each count is just the build-on-merge layer, or
				// zero when the piece has none.
				destroyedByPieceModCount = destroyedByPieceModCount + buildOnMerge.layer;
			}
		}
		if(pOtherPieceMod)
		{
			destroyedByPieceMod2 = pOtherPieceMod.m_Type;
			if(buildOnMergeOther != null)
			{
				destroyedByPieceModCount2 = destroyedByPieceModCount2 + buildOnMergeOther.layer;
			}
		}

		// animate the match to match the merge type.
		float fTime = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapTime;
		float fScaleDelta = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapScale;
		BoardSpot bsFrom = pFrom.boardSpot;
		BoardSpot bsTo = pTo.boardSpot;
		CRPair oToCoord = pTo.coordinates;
		CRPair oFromCoord = pFrom.coordinates;

		ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.swap));

		puzzleLevelGameRes.m_SwapSettings.m_SwapEffect.PlayPieceEffect(pFrom, null, null, null);

		int nSpins = puzzleLevelData.puzzleLevelGameRes.m_SwapSettings.m_SwapSpins;

		PuzzlePiece.MultiSwapTo(pTo, oFromCoord, pFrom, oToCoord);
		pFrom.SwapToCR(false, fTime, nSpins, true, fScaleDelta, false);
		pTo.SwapToCR(false, fTime, nSpins, false, -fScaleDelta, false);
		do
		{
			yield return null;
		}
		while (anyMoving);
		PuzzlePiece.MultiSwapTo(pTo, oToCoord, pFrom, oFromCoord);
		pTo.SwapToCR(false, fTime * 1.5f, nSpins, true, fScaleDelta, false);
		do
		{
			yield return null;
		}
		while (anyMoving);

		ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.completed));

		CommonLevelSetRes.eComboPrefabTypes eComboType = MatchThree_GetComboType(pFrom, pTo);
		GameObject spPrefab = Game.Get.levelSetPrefabs.getComboPrefab(eComboType);

		CommonLevelSetRes.ePrefabTypes eComboPiecePrefab = MatchThree_GetComboPiece(pFrom, pTo);
		if (eComboPiecePrefab != CommonLevelSetRes.ePrefabTypes.Invalid)
		{
			// destroy both pieces.
			pMergeTypePiece.Die(false);
			pOtherPiece.Die(false);
			bsFrom.puzzlePiece = null;
			bsTo.puzzlePiece = null;
			PuzzlePiece ppPrefab = Game.Get.levelSetPrefabs.getPrefab(eComboPiecePrefab).GetComponent<PuzzlePiece>();
			PuzzlePiece ppNew = ReplacePiece(bsTo, ppPrefab);
			ppNew.presetScoreSetID = scoreID;

			GameObject goSP = ppNew.AttachSpecialPiece(spPrefab);
			goSP.GetComponent<SpecialPiece>().CreateFX();
			ppNew.merged = true;
			m_bSpotsHit = true;
			yield break;
		}


		// For a recognised combo, both pieces die and a dummy piece at bsTo carries the combo
		// prefab. For DoubleAIBomb, the dummy keeps pTo's matching piece type. The mesh
		// replacement uses the other piece's type and mod, while EnableByPieceMod uses the
		// merge-type piece's mod.
		if (eComboType != CommonLevelSetRes.eComboPrefabTypes.Invalid)
		{
			pMergeTypePiece.Die(false);
			pOtherPiece.Die(false);
			PuzzlePiece ppPrefab = Game.Get.levelSetPrefabs.getPrefab(CommonLevelSetRes.ePrefabTypes.DummyPiece).GetComponent<PuzzlePiece>();
			PuzzlePiece ppNew = ReplacePiece(bsTo, ppPrefab);
			if (eComboType == CommonLevelSetRes.eComboPrefabTypes.DoubleAIBomb)
			{
				ppNew.m_MatchingPieceType = pTo.m_MatchingPieceType;
			}
			GameObject goSPNew = ppNew.AttachSpecialPiece(spPrefab);
			goSPNew.GetComponent<SpecialPiece>().CreateFX();

			ReplacePieceMesh replaceMesh = goSPNew.GetComponent<ReplacePieceMesh>();
			if (replaceMesh != null)
			{
				replaceMesh.ReplaceMesh(destroyedByPieceType2, destroyedByPieceMod2);
			}

			EnableByPieceMod enableByPieceMod = goSPNew.GetComponent<EnableByPieceMod>();
			if (enableByPieceMod != null)
			{
				enableByPieceMod.Setup(destroyedByPieceMod);
			}

			// do not destroy this piece until next update, so the animation can still work.
			pOtherPiece = ppNew;
			ppNew.presetScoreSetID = scoreID;

		    PuzzlePieceMod pNewMod = goSPNew.GetComponent<PuzzlePieceMod>();
		    pNewMod.destroyedByPieceType = destroyedByPieceType;
		    pNewMod.destroyedByPieceMod = destroyedByPieceMod;
			pNewMod.destroyedByPieceModCount = destroyedByPieceModCount;
		    pNewMod.destroyedByPieceType2 = destroyedByPieceType2;
		    pNewMod.destroyedByPieceMod2 = destroyedByPieceMod2;
			pNewMod.destroyedByPieceModCount2 = destroyedByPieceModCount2;
		}
		else
		{
			// destroy merge-type piece only.
			// snap to target coordinate.
			pMergeTypePiece.Die(false);
			// With no combo, the surviving piece ends at oToCoord and inherits the destroyed-by
			// data of both pieces.
			pOtherPiece.SwapTo(oToCoord);
			pOtherPieceMod.destroyedByPieceMod = destroyedByPieceMod;
			pOtherPieceMod.destroyedByPieceType = destroyedByPieceType;
			pOtherPieceMod.destroyedByPieceModCount = destroyedByPieceModCount;
			pOtherPieceMod.destroyedByPieceMod2 = destroyedByPieceMod2;
			pOtherPieceMod.destroyedByPieceType2 = destroyedByPieceType2;
			pOtherPieceMod.destroyedByPieceModCount2 = destroyedByPieceModCount2;
		}

		// steal the color of the old piece.
		// used for powerups at least.
		pOtherPiece.m_FXColor = pMergeTypePiece.m_FXColor;

		bool bSpreadFrosting = false;
		// Frosting spreads if either of the two spots is frosted.
		if (bsFrom.frosted || bsTo.frosted)
		{
			bSpreadFrosting = true;
		}

		HitInfo hitInfo = new HitInfo(0, null, 0.0f, true, false, bSpreadFrosting, true, scoreID);
		hitInfo.m_bFromUserMatch = true;
		// bsFrom is hit first. m_bsMergeFrom is set only after that, so only the second hit, on
		// the piece now at bsTo, carries the merge origin.
		HitBoardSpot(bsFrom, hitInfo);
		hitInfo.m_bsMergeFrom = bsFrom;
		HitPuzzlePiece(pOtherPiece, hitInfo);

		m_bSpotsHit = true;

		yield break;
	}

	/// <summary>
	/// A colour bomb is never the merge-type piece. If p1 is a colour bomb, p2 is returned, and
	/// that includes two colour bombs. Otherwise the piece whose mod type has the lower enum value
	/// is returned, with p1 on ties. A piece with no mod counts as invalid.
	/// </summary>
	private PuzzlePiece MatchThree_GetMergeTypePiece(PuzzlePiece p1, PuzzlePiece p2)
	{
		// one of these will be the merge type, so get it.
		PuzzlePieceMod psm1 = p1.specialPieceLogicMod;
		PuzzlePieceMod psm2 = p2.specialPieceLogicMod;
		PuzzlePieceMod.eTypes e1 = psm1 ? psm1.m_Type : PuzzlePieceMod.eTypes.invalid;
		PuzzlePieceMod.eTypes e2 = psm2 ? psm2.m_Type : PuzzlePieceMod.eTypes.invalid;

		if (e1 == PuzzlePieceMod.eTypes.ColorBomb)
		{
			// since matching color bombs are the worst mergers.
			return p2;
		}
		if (e2 == PuzzlePieceMod.eTypes.ColorBomb)
		{
			// same.
			return p1;
		}

		if (e1 > e2)
		{
			// if the first blocker is of a higher type, it will be the match.
			return p2;
		}

		// just return piece 1 for all other cases.
		return p1;
	}

	private CommonLevelSetRes.ePrefabTypes MatchThree_GetComboPiece(
		PuzzlePiece pFrom, PuzzlePiece pTo)
	{
		// Disable combos for now
		return CommonLevelSetRes.ePrefabTypes.Invalid;
	}

	// Determine what type of merge creates this combo
	// "pFrom" is the first piece swapped with "pTo"
	private CommonLevelSetRes.eComboPrefabTypes MatchThree_GetComboType(
		PuzzlePiece pFrom, PuzzlePiece pTo)
	{
		if (MatchThree_IsCombo(pFrom, pTo, 
			PuzzlePieceMod.eTypes.RowClear, PuzzlePieceMod.eTypes.Bomb) ||
			MatchThree_IsCombo(pFrom, pTo, 
			PuzzlePieceMod.eTypes.RowClear, PuzzlePieceMod.eTypes.GrowingGem))
		{
			return CommonLevelSetRes.eComboPrefabTypes.FatRowClear;
		}
		else if (MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColumnClear, PuzzlePieceMod.eTypes.Bomb) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColumnClear, PuzzlePieceMod.eTypes.GrowingGem))
		{
			return CommonLevelSetRes.eComboPrefabTypes.FatColumnClear;
		}
		else if (MatchThree_IsCombo(pFrom, pTo, 
			PuzzlePieceMod.eTypes.RowClear, PuzzlePieceMod.eTypes.ColumnClear))
		{
			
			return CommonLevelSetRes.eComboPrefabTypes.RowAndColumnClear;
		}
		else if (MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.RowClear, PuzzlePieceMod.eTypes.RowClear))
		{
			
			return CommonLevelSetRes.eComboPrefabTypes.RowAndColumnClear;
		}
		else if (MatchThree_IsCombo(pFrom, pTo, 
			PuzzlePieceMod.eTypes.ColumnClear, PuzzlePieceMod.eTypes.ColumnClear))
		{
			
			return CommonLevelSetRes.eComboPrefabTypes.RowAndColumnClear;
		}
		else if (MatchThree_IsCombo(pFrom, pTo, 
			PuzzlePieceMod.eTypes.Bomb, PuzzlePieceMod.eTypes.Bomb) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.GrowingGem, PuzzlePieceMod.eTypes.GrowingGem) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.Bomb, PuzzlePieceMod.eTypes.GrowingGem))
		{
			return CommonLevelSetRes.eComboPrefabTypes.DoubleBomb;
		}
		else if (MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.ColorBomb))
		{
			return CommonLevelSetRes.eComboPrefabTypes.DoubleColorBomb;
		}
		else if (MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.RowClear) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.ColumnClear) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.Bomb) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.TouchAIBomb) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.ColorBomb, PuzzlePieceMod.eTypes.GrowingGem))
		{
			return CommonLevelSetRes.eComboPrefabTypes.ReplaceColorBomb;
		}
		else if(MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.TouchAIBomb, PuzzlePieceMod.eTypes.RowClear) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.TouchAIBomb, PuzzlePieceMod.eTypes.ColumnClear) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.TouchAIBomb, PuzzlePieceMod.eTypes.Bomb) ||
			MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.TouchAIBomb, PuzzlePieceMod.eTypes.GrowingGem))
		{
			return CommonLevelSetRes.eComboPrefabTypes.ReplaceAIBomb;
		}
		else if(MatchThree_IsCombo(pFrom, pTo,
			PuzzlePieceMod.eTypes.TouchAIBomb, PuzzlePieceMod.eTypes.TouchAIBomb))
		{
			return CommonLevelSetRes.eComboPrefabTypes.DoubleAIBomb;
		}
		return CommonLevelSetRes.eComboPrefabTypes.Invalid;
	}

	/// <summary>
	/// Returns false if either piece has no mod. Otherwise it is true when the two types match the
	/// requested pair in either order, so a pair like (Bomb, Bomb) needs both pieces to be bombs.
	/// </summary>
	private bool MatchThree_IsCombo(PuzzlePiece pFrom, PuzzlePiece pTo,
		PuzzlePieceMod.eTypes eType1, PuzzlePieceMod.eTypes eType2)
	{
		PuzzlePieceMod psm1 = pFrom.specialPieceLogicMod;
		PuzzlePieceMod psm2 = pTo.specialPieceLogicMod;
		if (!psm1 || !psm2)
		{
			return false;
		}
		bool bResult = (psm1.m_Type == eType1 && psm2.m_Type == eType2) ||
			(psm1.m_Type == eType2 && psm2.m_Type == eType1);

		return bResult;
	}

	/// <summary>
	/// Only sets the flag. MatchThree_crFillWatcher performs the fill, and crFillAndWait waits
	/// until the flag is cleared.
	/// </summary>
	public void MatchThree_RequestFill()
	{
		m_bRequestFill = true;
	}
	public PuzzleLevel.MatchBuilder.eTypes fillType
	{
		get { return m_eFillType; }
		set { m_eFillType = value; }
	}
	/// <summary>
	/// Runs forever. After each request, it waits m_PreFillDelay before clearing the flag and
	/// calling BuildFill, so requests made during the delay end up as one fill. fillPauseAll holds
	/// requests back indefinitely.
	/// </summary>
	public IEnumerator MatchThree_crFillWatcher()
	{
		for (;;)
		{
			while (!m_bRequestFill || fillPauseAll)
			{
				yield return null;
			}
			yield return new WaitForSeconds(puzzleLevelData.puzzleLevelGameRes.m_FillSettings.m_PreFillDelay);
			m_bRequestFill = false;
			BuildFill();
		}
	}

	/// <summary>
	/// Waits for any shuffle and any running cascade, then sets the fill type, requests a fill and
	/// marks the board as cascading. isCascading stays true until the fill loop ends, the watcher
	/// has consumed the request, and no board spot is moving. Potential moves are rebuilt only
	/// after that.
	/// </summary>
	private IEnumerator MatchThree_crFillAndWait(PuzzleLevel.MatchBuilder.eTypes eType = PuzzleLevel.MatchBuilder.eTypes.fill, bool moveend = false)
	{
		double startWait = puzzleTime;
		while(isShuffling)
		{
			yield return null;
		}
		while(isCascading)
		{
			yield return null;
		}

		fillType = eType;
		// request the fill.
		MatchThree_RequestFill();

		// cascade and wait for it to be finished.
		isCascading = true;

		yield return this.StartCoroutine(MatchThree_crRunFill(moveend));

		while(m_bRequestFill || anyMovingBS)
		{
			yield return null;
		}
		isCascading = false;
		RebuildPotentialMoves();

		// The race piece placement is started but not awaited.
		if (RaceEventManager.instance != null && RaceEventManager.instance.TryPlacePiece())
		{
			this.StartCoroutine(RaceEventManager.instance.crPlacePiece());
		}
	}

	public void AssertNoNullBS()
	{
	    foreach (PuzzlePiece pPiece in allPieces)
	    {
	        if (pPiece != null)
	        {
	        }
	    }
	}

	/// <summary>
	/// Each pass sets m_bFillDone to true, and any stage that finds work sets it back to false, so
	/// the loop repeats until a whole pass is idle. The stages run in order: climbers, path
	/// followers, broken pieces, spot hits, droppers, the post-move queue, pending pieces, then the
	/// settling checks.
	/// </summary>
	public IEnumerator MatchThree_crRunFill(bool moveend)
	{
		bool donesheep = false;
		bool doneconveyor = false;

		// run the fill until it doesn't do anything.
		m_bFillDone = false;
		while (!m_bFillDone)
		{
			// Climbers are moved only while no piece and no board spot is moving.
			if (!anyMoving && !anyMovingBS)
			{
				yield return this.StartCoroutine(MatchThree_crMoveClimbers());
			}

			// m_bSpotsHit is reset each pass because later stages report their work through it.
			m_bSpotsHit = false;
			m_bFillDone = true;
			// While path followers move, the rest of the pass is skipped and the loop repeats.
			if (MatchThree_AreAnyPathFollowersMoving())
			{
				yield return this.StartCoroutine(MatchThree_crWaitForPathFollowersToStop());
				m_bFillDone = false;
			}
			else
			{
				yield return this.StartCoroutine(MatchThree_crProcessClimbers());
				if (m_bSpotsHit)
				{
					m_bFillDone = false;
				}
				else
				{
					yield return this.StartCoroutine(MatchThree_crRemoveBrokenPieces());
					if (m_bSpotsHit)
					{
						m_bFillDone = false;
					}

					int nMaxBlockBreaks = puzzleLevelData.puzzleLevelGameRes.m_FillSettings.m_MaxConcurrentBlockBreaks;
					// Running a fill causes confusion in the engine, so only hit spots if we can hit them all at once
					if (!puzzleView.isScrolling)
					{
						MatchThree_TryHitSpots(null, nMaxBlockBreaks);
					}

					// Delay collection of consumed climber pieces to provide parity between
					// user collected rounds and board-clearing round credit
					bool bAreSpecialPiecesMergingAfterHit = m_nSpecialPieceMergeCount > 0;
					MatchThree_CollectDroppers();

					// if anything broke off, refill again.
					// NOTE: climbers are moving, so we don't know if piece is dead.
					if (m_bSpotsHit)
					{
						m_bFillDone = false;
					}

                    yield return StartCoroutine(MatchThree_crProcessPostMoveQueue());

					yield return this.StartCoroutine(MatchThree_crProcessPendingPieces());
					// The else-if chain stops at the first reason to repeat. Only when none
					// applies does the settling work run: pies, new climbers, cakes, scrolling,
					// paths, the view event, then walkers and the conveyor.
					if (m_bSpotsHit || m_bMatchesDestected)
					{
						m_bFillDone = false;
					}
					else if (m_nNumBlocksBeingDestroyed > 0 || m_nPuzzlePieceHits > 0 || m_nSpecialPieceActive > 0)
					{
						m_bFillDone = false;
					}
					else if (anyMoving || anyMovingBS || m_bRequestFill)
					{
						m_bFillDone = false;
					}
					else if (bAreSpecialPiecesMergingAfterHit)
					{
						m_bFillDone = false;
					}
					else if (m_pPostCascadePendingPieces.Count > 0)
					{
						// Post-cascade special pieces wait until the board is otherwise idle. They
						// are then moved into the pending list and processed on the next pass.
						foreach (SpecialPiece specialPiece in m_pPostCascadePendingPieces)
						{
							m_pPendingPieces.Add(specialPiece);
						}
						m_pPostCascadePendingPieces.Clear();
						m_bFillDone = false;
					}
					else
					{
						MatchThree_TryDestroyPies();
						if (MatchThree_AreAnyPiesActive())
						{
							// pies are moving.
							m_bFillDone = false;
						}

						if (m_bFillDone)
						{
							// New climbers are added only on an otherwise idle pass. If they hit
							// spots, continue starts the next pass at once.
							yield return this.StartCoroutine(MatchThree_crAddNewClimbers());
							if (m_bSpotsHit)
							{
								m_bFillDone = false;
								continue;
							}
						}

						if (m_bFillDone && MatchThree_AreAnyCakesMoving())
						{
							m_bFillDone = false;
						}
						else
						{
							// Any frame spent scrolling forces another pass, because the board may
							// have changed while waiting.
							while (puzzleView.isScrolling)
							{
								yield return null;
								m_bFillDone = false;
							}

							if (moveend && m_bFillDone && followerManager != null)
							{
								yield return crCheckPaths();
								if (m_bSpotsHit)
								{
									m_bFillDone = false;
									continue;
								}
							}

							if (m_bFillDone)
							{
								// Raised on every pass that is still idle at this point, so it can
								// be raised more than once if walkers or the conveyor reopen the
								// loop.
								ZEventSystem.Raise(new PuzzleViewEvent(PuzzleViewEvent.actions.process));
							}

							if (moveend && m_bFillDone)
							{
                                // donesheep and doneconveyor keep walkers and the conveyor to at
                                // most one run each per call, even though the loop repeats. Each
                                // one's callback argument, when true, forces another pass.
                                if (!donesheep || !doneconveyor)
                                {
                                    while(anyMoving)
                                    {
                                        yield return null;
                                    }
                                    if (walkerManager != null && !donesheep)
                                    {
										yield return this.StartCoroutine(walkerManager.crMoveAndAddWalkers((b) =>
										{
											m_bFillDone = !b;
										}));
										
                                        donesheep = true;
                                    }
                                    if (m_bFillDone && !doneconveyor)
                                    {
                                        // conveyorMoving is the flag that crHandleMoveComplete
                                        // waits on before it handles a move.
                                        conveyorMoving = true;
										yield return StartCoroutine(crConveyorBelt((b) => {
											m_bFillDone = !b;
										}));
                                        conveyorMoving = false;
                                        doneconveyor = true;
                                        // If the conveyor did something, a fill is also requested,
                                        // so the watcher runs BuildFill again for the changed
                                        // board.
                                        m_bRequestFill = m_bRequestFill || !m_bFillDone;
                                    }
                                }
                            }
                        }
                    }
				}
			}
		}

	}					// MatchThree_crRunFill
}
