using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// The behaviour of a special piece when it goes off; attached with its PuzzlePieceMod to a piece.
// The base clears what the mod's type clears; subclasses change the order or the timing.
public class SpecialPiece : MonoBehaviour
{
	[Serializable]
	public class Effects
	{
		public PieceEffect m_CreateEffect = new PieceEffect();
		public PieceEffect m_TriggerEffect = new PieceEffect();
		public PieceEffect m_HitPieceEffect = new PieceEffect();
	}

	public PuzzlePiece m_pp;
	public Effects m_effects = new Effects();
	// Visuals hidden while the piece sits in a mystery box.
	public List<GameObject> m_DisableInMysteryBox = new List<GameObject>();
	// How long the piece shows as going off before it hits.
	public float m_TriggerDelay = 0.1f;

	public bool isActive { get; private set; }
	public bool isDone { get; private set; }

	protected virtual void Awake()
	{
		if (m_pp == null)
		{
			m_pp = GetComponentInParent<PuzzlePiece>();
		}
	}

	protected virtual void OnEnable()
	{
		isDone = false;
	}

	// A special piece put away mid-hit lets go of the fill it held.
	protected virtual void OnDisable()
	{
		if (m_pp != null && isActive)
		{
			m_pp.HoldFill(false);
		}
		isActive = false;
	}

	public void CreateFX()
	{
		m_effects.m_CreateEffect.PlayPieceEffect(m_pp, null, null, null);
	}

	public virtual void Done()
	{
		isActive = false;
		isDone = true;
	}

	// Runs while the piece waits to go off (a mystery box spins here).
	public virtual IEnumerator crPending()
	{
		PuzzlePieceMod ppm = GetComponent<PuzzlePieceMod>();
		if (ppm != null)
		{
			ppm.SetTriggered(false);
		}
		yield break;
	}

	public virtual IEnumerator crActivate()
	{
		PuzzlePieceMod ppm = GetComponent<PuzzlePieceMod>();
		if (ppm != null)
		{
			ppm.SetTriggered(true);
		}
		m_effects.m_TriggerEffect.PlayPieceEffect(m_pp, null, null, null);
		yield break;
	}

	// The score set a hit by this piece scores into: the piece's own, or a new one.
	protected int getScoreID(PuzzlePiece pp)
	{
		if (pp != null && pp.presetScoreSetID != 0)
		{
			return pp.presetScoreSetID;
		}
		int nID = Puzzle.get.m_ScoreHandler.getID();
		if (pp != null)
		{
			pp.presetScoreSetID = nID;
		}
		return nID;
	}

	// The entry the board calls when the piece is hit.
	public IEnumerator crHit(BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bReuse, Puzzle.HitInfo hitInfo)
	{
		isActive = true;
		yield return StartCoroutine(crHitSpecialPiece(bs, pp, ppm, puzzle, bReuse, hitInfo));
		isActive = false;
	}

	protected virtual IEnumerator crHitSpecialPiece(BoardSpot bs, PuzzlePiece pp, PuzzlePieceMod ppm, Puzzle puzzle, bool bReuse, Puzzle.HitInfo hitInfo)
	{
		ZEventSystem.Raise(new PuzzlePieceModActivatedEvent(pp, ppm, 1, ppm.destroyedByPieceType));
		yield return StartCoroutine(crActivate());
		if (m_TriggerDelay > 0f)
		{
			yield return new WaitForSeconds(m_TriggerDelay);
		}

		PuzzlePieceMod.DestList destList = new PuzzlePieceMod.DestList(ppm);
		destList.scoreSetID = getScoreID(pp);
		destList.color = pp != null ? pp.m_FXColor : Color.white;
		destList.frosted = hitInfo.m_bSpreadFrosting || bs.frosted;
		ppm.BuildDestList(bs, destList);
		// The piece itself goes in crWaitForDestroy, after what it clears.
		destList.spots.Remove(bs);

		yield return StartCoroutine(puzzle.ProcessDestructionList(hitInfo.m_nHitID, destList, hitInfo.m_bFromUserMatch, true, m_effects.m_HitPieceEffect));
		yield return StartCoroutine(crWaitForDestroy(ppm, puzzle, bReuse));
	}

	// Scores and removes the piece once it has gone off; a reused piece stays on the board.
	protected IEnumerator crWaitForDestroy(PuzzlePieceMod ppm, Puzzle puzzle, bool bReuse)
	{
		while (puzzle.anyMovingBS)
		{
			yield return null;
		}
		PuzzlePiece pp = m_pp;
		if (!bReuse && pp != null)
		{
			ppm.SetTriggered(false);
			int nScoreID = getScoreID(pp);
			puzzle.m_ScoreHandler.scorePiece(pp, nScoreID);
			puzzle.m_ScoreHandler.addScore(ScoreRes.Get.CalcModBonusPoints(ppm.m_Type, 1), nScoreID);
			puzzle.m_ScoreHandler.flushScore(nScoreID);
			++puzzle.movesEvent.piecesRemoved;
			pp.Die();
			puzzle.MatchThree_RequestFill();
		}
		Done();
	}
}
