using UnityEngine;
using System.Collections;

/// <summary>
/// A rival chef fighting over the board. Every match made hurts the boss by one; while the boss
/// still stands, every m_MovesBetweenAttacks moves it throws at a random piece of the board, which
/// is spoiled and replaced by a fresh piece from the fill. The move is not done until the throw
/// has landed. When the boss has taken its hits (the level's m_BossData.m_Hits, else
/// m_HitsToBeat) it is beaten (BossEvent.finish), which a boss objective counts.
/// </summary>
public class BossManager : MonoBehaviour
{
	public int m_HitsToBeat = 20;
	public float m_ThrowTime = 0.5f;

	bool m_bThrowing = false;
	int m_nMovesSinceAttack = 0;
	int m_nMovesBetweenAttacks = 1;
	ZEventBank m_EventBank = null;

	public int hitsLeft { get; private set; }
	public bool beaten { get; private set; }

	void Start()
	{
		PuzzleLevel.BossData data = Puzzle.get.puzzleLevelData.puzzleLevel.m_BossData;
		hitsLeft = data != null && data.m_Hits > 0 ? data.m_Hits : m_HitsToBeat;
		m_nMovesBetweenAttacks = data != null ? Mathf.Max(1, data.m_MovesBetweenAttacks) : 1;
		// The rival stands in its restaurant (BossRestaurant, where it throws from), the boss objective's base prefab.
		ObjectiveBossRes res = ObjectiveResManager.instance != null ? ObjectiveResManager.instance.GetLoadedObjectiveRes("Boss") as ObjectiveBossRes : null;
		if (res != null)
		{
			Prefabber.Build(res.GetBasePrefab("BossRestaurant"), transform, true);
		}
		m_EventBank = new ZEventBank(new[] {
			ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
			ZEventBank.Listener<PuzzleMoveCompleteEvent>(OnPuzzleMoveCompleteEvent),
		});
	}

	void OnDestroy()
	{
		if (m_EventBank != null)
		{
			m_EventBank.RemoveAll();
			m_EventBank = null;
		}
	}

	public bool IsMoveDone()
	{
		return !m_bThrowing;
	}

	void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		if (beaten)
			return;
		--hitsLeft;
		if (hitsLeft <= 0)
		{
			beaten = true;
			ZEventSystem.Raise(new BossEvent(BossEvent.eActions.finish));
		}
	}

	void OnPuzzleMoveCompleteEvent(PuzzleMoveCompleteEvent e)
	{
		if (beaten || m_bThrowing)
			return;
		if (++m_nMovesSinceAttack >= m_nMovesBetweenAttacks)
		{
			m_nMovesSinceAttack = 0;
			m_bThrowing = true;
			StartCoroutine(crThrow());
		}
	}

	IEnumerator crThrow()
	{
		Puzzle puzzle = Puzzle.get;
		BoardSpot bsTarget = null;
		int nTries = puzzle.board.Count;
		while (nTries-- > 0 && bsTarget == null)
		{
			BoardSpot bs = puzzle.board[Random.Range(0, puzzle.board.Count)];
			if (bs != null && bs.isVisible && bs.puzzlePiece != null && bs.puzzlePiece.IsMatchingType && !bs.puzzlePiece.IsMoving)
				bsTarget = bs;
		}
		if (bsTarget == null)
		{
			m_bThrowing = false;
			yield break;
		}

		ObjectiveBossRes res = ObjectiveResManager.instance != null ? ObjectiveResManager.instance.GetLoadedObjectiveRes("Boss") as ObjectiveBossRes : null;
		GameObject goThrow = res != null && res.m_bossThrowPrefab != null ? Prefabber.Build(res.m_bossThrowPrefab, puzzle.transform, true) : null;
		if (goThrow != null)
		{
			BossRestaurant restaurant = FindObjectOfType<BossRestaurant>();
			Vector3 vFrom = restaurant != null && restaurant.m_RivalThrowAnchor != null ?
				puzzle.transform.InverseTransformPoint(restaurant.m_RivalThrowAnchor.position) : bsTarget.localPosition + Vector3.up * 5.0f;
			for (float t = 0.0f; t < m_ThrowTime; t += Time.deltaTime)
			{
				goThrow.transform.localPosition = Vector3.Lerp(vFrom, bsTarget.localPosition, t / m_ThrowTime);
				yield return null;
			}
			ZDestroy.Destroy(goThrow);
		}
		else
		{
			yield return new WaitForSeconds(m_ThrowTime);
		}

		// The spoiled piece is swapped for one from the fill.
		if (bsTarget.puzzlePiece != null && !bsTarget.puzzlePiece.IsMoving)
		{
			bsTarget.puzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
			bsTarget.puzzlePiece.Die(false);
			PieceSetData psd = puzzle.puzzleLevelData.GetPieceSetData(bsTarget);
			if (psd != null)
			{
				puzzle.MakePiece(bsTarget.coordinates, new BoardModsAndPiece(psd.next, psd, null), puzzle.GetPieceDepth(), false, true);
			}
			puzzle.RebuildPotentialMoves();
		}
		m_bThrowing = false;
	}
}
