/*
 * Polled through TryShowHints, which compares Time.time against two start times set by
 * EnableHintStart and EnableOrderReminderStart. Once a delay has passed it lights one move hint
 * and, separately, one order reminder, keeping the lit pieces in the three public groups. The hint
 * flag and a non-null reminderGroup stop either from showing again until ClearHints switches every
 * stored piece back off and empties the groups. DoesMoveMatchHint compares a move against the
 * coordinates kept when the hint was shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Shows the player a move after a while without one: the two pieces to swap get the main hint and
// the pieces they would match the subtle one. On customer order levels it also reminds the
// player, after a while, which pieces the order wants.
[Serializable]
public class PuzzleHintManager
{
	/// <summary>
	/// Seconds measured from the last EnableHintStart call; if the start was at 3.0 s, the hint
	/// shows on the first poll at or after 8.0 s.
	/// </summary>
	public float m_HintDelay = 5f;
	public float m_OrderReminderDelay = 10f;

	bool m_bEnabled = true;
	bool m_bHintStart;
	float m_fHintStartTime;
	bool m_bReminderStart;
	float m_fReminderStartTime;
	CRPair m_crHintFrom;
	CRPair m_crHintTo;
	bool m_bHintShown;

	public List<PuzzlePiece> mainHintGroup { get; private set; }
	public List<PuzzlePiece> subtleHintGroup { get; private set; }
	public List<PuzzlePiece> reminderGroup { get; private set; }
	public bool hintShown { get { return m_bHintShown; } }

	public void HintEnable(bool bEnable)
	{
		m_bEnabled = bEnable;
		if (!bEnable)
		{
			ClearHints();
		}
	}

	// Restarts the wait before the next hint.
	public void EnableHintStart(bool bStart)
	{
		m_bHintStart = bStart;
		m_fHintStartTime = Time.time;
	}

	public void EnableOrderReminderStart(bool bStart)
	{
		m_bReminderStart = bStart;
		m_fReminderStartTime = Time.time;
	}

	public void TryShowHints()
	{
		m_bEnabled = true;
		Puzzle puzzle = Puzzle.get;
		if (puzzle == null)
		{
			return;
		}
		// m_bHintShown limits this to one hint until ClearHints resets it.
		if (m_bHintStart && !m_bHintShown && Time.time - m_fHintStartTime >= m_HintDelay)
		{
			ShowHint(puzzle);
		}
		// A null reminderGroup means no reminder yet; on a level without customer orders
		// ShowOrderReminder returns before setting it, so this test passes again on later polls.
		if (m_bReminderStart && reminderGroup == null && Time.time - m_fReminderStartTime >= m_OrderReminderDelay)
		{
			ShowOrderReminder(puzzle);
		}
	}

	void ShowHint(Puzzle puzzle)
	{
		MatchThree.CBoardAnalyzer analyzer = puzzle.MatchThree_GetBoardAnalyzer();
		List<MatchThree.CBoardAnalyzer.CPotentialMatch> matches = analyzer != null ? analyzer.GetPotentialMatches() : null;
		if (matches == null || matches.Count == 0)
		{
			return;
		}
		// The analyzer's first potential match is used, so whatever order it returns decides which
		// move is hinted.
		MatchThree.CBoardAnalyzer.CPotentialMatch best = matches[0];
		BoardSpot bsFrom = puzzle.GetBoardSpot(best.m_crFrom);
		BoardSpot bsTo = puzzle.GetBoardSpot(best.m_crTo);
		if (bsFrom == null || bsFrom.puzzlePiece == null || bsTo == null || bsTo.puzzlePiece == null)
		{
			return;
		}
		m_crHintFrom = best.m_crFrom;
		m_crHintTo = best.m_crTo;
		mainHintGroup = new List<PuzzlePiece> { bsFrom.puzzlePiece };
		// A tap move hints only the tapped piece.
		if (!best.m_bTap)
		{
			mainHintGroup.Add(bsTo.puzzlePiece);
		}
		subtleHintGroup = new List<PuzzlePiece>();
		if (best.m_pBlocks != null)
		{
			foreach (MatchThree.CBoardAnalyzer.CMatchBlock block in best.m_pBlocks)
			{
				foreach (BoardSpot bs in block.ToList(puzzle))
				{
					// The blocks were found with the swap made, so the two swapped spots hold the
					// main hint pieces.
					if (bs.coordinates == m_crHintFrom || bs.coordinates == m_crHintTo || bs.puzzlePiece == null)
					{
						continue;
					}
					subtleHintGroup.Add(bs.puzzlePiece);
				}
			}
		}
		// Each piece gets the coordinate difference toward its partner as the hint direction, so
		// the two pieces point at each other.
		bsFrom.puzzlePiece.MainHint(true, m_crHintTo - m_crHintFrom);
		if (!best.m_bTap)
		{
			bsTo.puzzlePiece.MainHint(true, m_crHintFrom - m_crHintTo);
		}
		foreach (PuzzlePiece pp in subtleHintGroup)
		{
			pp.SubtleHint(true);
		}
		m_bHintShown = true;
	}

	void ShowOrderReminder(Puzzle puzzle)
	{
		if (puzzle.puzzleLevelData.collectibleType != PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder)
		{
			return;
		}
		reminderGroup = new List<PuzzlePiece>();
		Collectible c = puzzle.puzzleLevelData.collectibleManager.collectible;
		foreach (PuzzlePiece pp in puzzle.allPieces)
		{
			if (pp != null && c.MatchesActiveCustomerOrder(pp) > 0)
			{
				reminderGroup.Add(pp);
				pp.SubtleHint(true);
			}
		}
	}

	// True when the move swaps the two pieces the hint shows.
	public bool DoesMoveMatchHint(BoardSpot bs1, BoardSpot bs2)
	{
		// Either order of the two spots counts, since a swap is the same move both ways.
		if (!m_bHintShown || bs1 == null || bs2 == null)
		{
			return false;
		}
		return (bs1.coordinates == m_crHintFrom && bs2.coordinates == m_crHintTo) || (bs1.coordinates == m_crHintTo && bs2.coordinates == m_crHintFrom);
	}

	void ClearHints()
	{
		if (mainHintGroup != null)
		{
			foreach (PuzzlePiece pp in mainHintGroup)
			{
				if (pp != null)
				{
					pp.MainHint(false, CRPair.zero);
				}
			}
		}
		// Subtle-hint and reminder pieces were both lit with SubtleHint(true), so both are
		// switched off the same way; pieces destroyed since then are skipped.
		foreach (List<PuzzlePiece> group in new List<PuzzlePiece>[] { subtleHintGroup, reminderGroup })
		{
			if (group == null)
			{
				continue;
			}
			foreach (PuzzlePiece pp in group)
			{
				if (pp != null)
				{
					pp.SubtleHint(false);
				}
			}
		}
		// Nulling the groups and the flag lets both TryShowHints checks pass again.
		mainHintGroup = null;
		subtleHintGroup = null;
		reminderGroup = null;
		m_bHintShown = false;
	}

	/// <summary>
	/// Stopping both timers after clearing keeps polling from bringing the hints back until a start
	/// call resets them.
	/// </summary>
	public void ClearAndDisableHints()
	{
		ClearHints();
		m_bEnabled = false;
		m_bHintStart = false;
		m_bReminderStart = false;
	}

	public bool enabled { get { return m_bEnabled; } }
}
