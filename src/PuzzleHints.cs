/*
 * Setup subscribes three handlers, and ClearListeners has to remove the same three. Each handler
 * queues every configured tip whose trigger fits and that is neither queued nor already shown.
 * crPlayHints then plays the queue front to back. Because of m_Shown, each tip shows at most once
 * for the life of this component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Tips shown over the board after a move the first time something happens in a round (the first
// special piece made, the last few moves).
public class PuzzleHints : MonoBehaviour
{
	public enum eTrigger
	{
		SpecialPieceCreated,
		FewMovesLeft,
		NoProgressMoves,
	}

	[Serializable]
	public class Hint
	{
		public eTrigger m_Trigger;
		public GameObject m_Prefab;
		public string m_Text;
		/// <summary>
		/// FewMovesLeft queues at or below this many moves left; NoProgressMoves queues at or above
		/// this many moves in a row without score; SpecialPieceCreated ignores it.
		/// </summary>
		public int m_Parameter = 3;
		public float m_Duration = 2f;
	}

	public List<Hint> m_Hints = new List<Hint>();

	Puzzle m_Puzzle;
	List<Hint> m_Queued = new List<Hint>();
	HashSet<Hint> m_Shown = new HashSet<Hint>();
	int m_nMovesWithoutScore;

	public Hint showing { get; private set; }

	public void Setup(Puzzle puzzle)
	{
		m_Puzzle = puzzle;
		ZEventSystem.AddListener<CreateSpecialPieceEvent>(OnCreateSpecialPiece);
		ZEventSystem.AddListener<PuzzleMovesEvent>(OnMoves);
		ZEventSystem.AddListener<PuzzleMoveCompleteEvent>(OnMoveComplete);
	}

	public void ClearListeners()
	{
		ZEventSystem.RemoveListener<CreateSpecialPieceEvent>(OnCreateSpecialPiece);
		ZEventSystem.RemoveListener<PuzzleMovesEvent>(OnMoves);
		ZEventSystem.RemoveListener<PuzzleMoveCompleteEvent>(OnMoveComplete);
	}

	void Queue(eTrigger eTrig, int nValue)
	{
		foreach (Hint h in m_Hints)
		{
			// With a parameter of 3, five moves left queues nothing and three moves left queues
			// the tip.
			if (h.m_Trigger == eTrig && !m_Shown.Contains(h) && !m_Queued.Contains(h) && (eTrig == eTrigger.SpecialPieceCreated || nValue <= h.m_Parameter))
			{
				m_Queued.Add(h);
			}
		}
	}

	void OnCreateSpecialPiece(CreateSpecialPieceEvent e)
	{
		Queue(eTrigger.SpecialPieceCreated, 0);
	}

	void OnMoves(PuzzleMovesEvent e)
	{
		// Timed levels skip the moves-left tips.
		if (m_Puzzle != null && !m_Puzzle.puzzleLevelData.isTimed)
		{
			Queue(eTrigger.FewMovesLeft, e.movesLeft);
		}
	}

	void OnMoveComplete(PuzzleMoveCompleteEvent e)
	{
		// Any scoring move resets the count: scores of 0, 0, 0 give 3, which queues a tip whose
		// parameter is 3.
		m_nMovesWithoutScore = e.moveTotalScore > 0 ? 0 : m_nMovesWithoutScore + 1;
		if (m_nMovesWithoutScore > 0)
		{
			// Counted down: the hint's parameter is the number of fruitless moves it waits for.
			foreach (Hint h in m_Hints)
			{
				if (h.m_Trigger == eTrigger.NoProgressMoves && m_nMovesWithoutScore >= h.m_Parameter && !m_Shown.Contains(h) && !m_Queued.Contains(h))
				{
					m_Queued.Add(h);
				}
			}
		}
	}

	// Shows the queued tips one after another.
	public IEnumerator crPlayHints()
	{
		while (m_Queued.Count > 0)
		{
			Hint h = m_Queued[0];
			m_Queued.RemoveAt(0);
			// The tip is marked shown before its wait, so events raised while it is showing cannot
			// queue it again.
			m_Shown.Add(h);
			showing = h;
			GameObject go = null;
			if (h.m_Prefab != null)
			{
				go = Instantiate(h.m_Prefab, transform, false);
				UILabel label = go.GetComponentInChildren<UILabel>();
				if (label != null && !string.IsNullOrEmpty(h.m_Text))
				{
					label.text = h.m_Text;
				}
			}
			yield return new WaitForSeconds(h.m_Duration);
			if (go != null)
			{
				Destroy(go);
			}
			showing = null;
		}
	}
}
