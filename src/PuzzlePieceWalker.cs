using UnityEngine;

/// <summary>
/// A walker piece. After each move it steps one spot along its direction, trading places with the
/// piece there; a walker whose next step leaves the board has crossed it, which counts toward a
/// walker objective. A walker killed on the board starts its spawn's after-kill cooldown.
/// </summary>
public class PuzzlePieceWalker : MonoBehaviour
{
	public CRPair.eRelatives m_Direction = CRPair.eRelatives.right;
	public Animator m_Animator;
	public float m_StepTime = 0.25f;

	PuzzlePiece m_pp;
	PuzzlePiece m_ppSwapped;
	WalkerSpawn m_Spawn;
	bool m_bWalking = false;
	bool m_bCrossed = false;

	public CRPair direction { get; private set; }

	void Awake()
	{
		direction = CRPair.GetRelative(m_Direction);
	}

	PuzzlePiece piece
	{
		get
		{
			if (m_pp == null)
				m_pp = GetComponentInParent<PuzzlePiece>();
			return m_pp;
		}
	}

	/// <summary>
	/// Starts walking on from a spawn spot; the piece it replaced (if any) leaves with the intro.
	/// </summary>
	public void PlayIntro(PuzzlePiece oldPiece)
	{
		if (WalkerManager.get != null && piece != null)
		{
			// The spawn on the walker's own spot comes first along any direction.
			m_Spawn = WalkerManager.get.FindSpawn(piece.coordinates, CRPair.GetRelative(CRPair.eRelatives.top));
			if (m_Spawn != null)
			{
				++m_Spawn.count;
				if (m_Spawn.gapDirection.length2 > 0)
					direction = m_Spawn.gapDirection;
			}
		}
		if (m_Animator != null)
			m_Animator.SetTrigger("intro");
		if (oldPiece != null)
			ZDestroy.Destroy(oldPiece.gameObject);
	}

	public bool IsWalking()
	{
		if (!m_bWalking)
			return false;
		// A step glides both pieces to their spots (IsAnimatingTo); a fall moves them (IsMoving).
		bool bMoving = (piece != null && (piece.IsMoving || piece.IsAnimatingTo)) || (m_ppSwapped != null && (m_ppSwapped.IsMoving || m_ppSwapped.IsAnimatingTo));
		if (!bMoving)
		{
			m_bWalking = false;
			m_ppSwapped = null;
		}
		return m_bWalking;
	}

	/// <summary>
	/// Takes one step if it can; returns true when it moved (or crossed off the board).
	/// </summary>
	public bool TryWalk()
	{
		PuzzlePiece pp = piece;
		if (pp == null || m_bWalking || m_bCrossed || pp.boardSpot == null)
			return false;

		Puzzle puzzle = Puzzle.get;
		BoardSpot bsNext = puzzle.GetBoardSpot(pp.coordinates + direction);
		if (bsNext == null || bsNext.offBoard)
		{
			Cross();
			return true;
		}
		if (!bsNext.swappable || !bsNext.isVisible)
			return false;
		PuzzlePiece ppOther = bsNext.puzzlePiece;
		if (ppOther == null || ppOther.isWalker || ppOther.IsMoving)
			return false;

		PuzzlePiece.MultiSwapTo(pp, ppOther);
		pp.SwapToCR(false, m_StepTime, 0, true, 0.0f);
		ppOther.SwapToCR(false, m_StepTime, 0, false, 0.0f);
		m_ppSwapped = ppOther;
		m_bWalking = true;
		if (m_Animator != null)
			m_Animator.SetTrigger("walk");
		return true;
	}

	void Cross()
	{
		m_bCrossed = true;
		if (m_Spawn != null)
			--m_Spawn.count;
		Puzzle.get.puzzleLevelData.collectibleManager.collectible.Collect(Collectible.SpecialCaseCollectible.Walker, 1);
		piece.Die(false);
	}

	void OnDestroy()
	{
		// Killed on the board rather than crossing it.
		if (m_Spawn != null && !m_bCrossed)
		{
			--m_Spawn.count;
			if (WalkerManager.get != null)
				m_Spawn.lastKilledTurn = WalkerManager.get.round;
		}
	}
}
