/*
 * Resolves a chain of piece sets, from the most basic to the named one, into a single set. The
 * constructor copies the stack and builds at once. BuildPieceSet walks the chain in order: the
 * pieces come from the most derived set that lists any, while add-on mods, spot settings and tags
 * gather from every set. The pieces are then filtered, and their distinct matching types are
 * collected. nextWP draws from the filtered pieces by weight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// A piece set with its inheritance resolved: the pieces it draws from (weighted), the add-on mods
// that may come with them, its tags and the spot settings of the spots that name it.
public class PieceSetData
{
	public class ModAddOn
	{
		public PuzzleLevelData.AddonTracker aot;
		public PuzzlePieceSet.WeightedPieceMod wpm;
	}

	// Most basic set first, the named set last.
	List<PuzzlePieceSet> m_Sets;
	List<PuzzlePieceSet.WeightedPiece> m_Pieces = new List<PuzzlePieceSet.WeightedPiece>();
	List<ModAddOn> m_ModAddOns = new List<ModAddOn>();

	public PieceSetData(Stack<PuzzlePieceSet> sets, PuzzleLevelData pld, string[] exclusions)
	{
		// The stack holds the most basic set on top.
		m_Sets = new List<PuzzlePieceSet>(sets);
		// The last entry is the named set, so pieceSetBase and id refer to it rather than to the
		// most basic set.
		pieceSetBase = m_Sets[m_Sets.Count - 1];
		BuildPieceSet(pld, exclusions);
	}

	public PuzzlePieceSet pieceSetBase { get; private set; }
	public string id { get { return pieceSetBase.m_ID; } }
	public PuzzlePieceSet.SpotSettings spot { get; private set; }
	public List<PuzzlePiece.eMatchingPieceType> matchingTypes { get; private set; }
	public IEnumerable<PuzzlePieceSet.WeightedPiece> pieces { get { return m_Pieces; } }
	public IEnumerable<ModAddOn> modAddOn { get { return m_ModAddOns; } }
	public IEnumerable<string> tags { get; private set; }
	public IEnumerable<string> tagsBoard { get; private set; }

	public void BuildPieceSet(PuzzleLevelData pld, string[] exclusions)
	{
		List<PuzzlePieceSet.WeightedPiece> all = new List<PuzzlePieceSet.WeightedPiece>();
		m_ModAddOns.Clear();
		PuzzlePieceSet.SpotSettings ss = new PuzzlePieceSet.SpotSettings();
		HashSet<string> hsTags = new HashSet<string>();
		HashSet<string> hsBoardTags = new HashSet<string>();
		foreach (PuzzlePieceSet ps in m_Sets)
		{
			if (ps.m_Pieces != null && ps.m_Pieces.Length > 0)
			{
				// Replaces the list instead of adding to it, so a later set with pieces overrides
				// earlier ones. A set with no pieces keeps what it inherits: if basic lists A,B
				// and the named set lists none, the result is A,B.
				all = new List<PuzzlePieceSet.WeightedPiece>(ps.m_Pieces);
			}
			if (ps.m_PieceAddOns != null)
			{
				// Add-ons are gathered from every set in the chain, each with a tracker taken from
				// pld.
				foreach (PuzzlePieceSet.WeightedPieceMod wpm in ps.m_PieceAddOns)
				{
					ModAddOn mao = new ModAddOn();
					mao.wpm = wpm;
					mao.aot = pld.GetAOT(wpm);
					m_ModAddOns.Add(mao);
				}
			}
			ss.Add(ps.m_Spot);
			AddTags(hsTags, ps.m_Tags);
			AddTags(hsBoardTags, ps.m_BoardTags);
		}

		m_Pieces.Clear();
		foreach (PuzzlePieceSet.WeightedPiece wp in all)
		{
			if (wp == null || wp.m_Weight <= 0f)
			{
				continue;
			}
			// A piece is dropped if it carries any one of the excluded tags.
			if (exclusions != null && exclusions.Any(wp.HasTag))
			{
				continue;
			}
			m_Pieces.Add(wp);
		}

		spot = ss;
		tags = hsTags;
		tagsBoard = hsBoardTags;

		matchingTypes = new List<PuzzlePiece.eMatchingPieceType>();
		foreach (PuzzlePieceSet.WeightedPiece wp in m_Pieces)
		{
			PuzzlePiece pp = wp.prefab;
			// Each type is listed once, in first-seen order, and only for pieces that passed the
			// filter.
			if (pp != null && pp.IsMatchingType && !matchingTypes.Contains(pp.m_MatchingPieceType))
			{
				matchingTypes.Add(pp.m_MatchingPieceType);
			}
		}
	}

	static void AddTags(HashSet<string> hs, string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return;
		}
		// "a, b,,c" gives a, b and c; blank entries are skipped.
		foreach (string t in s.Split(','))
		{
			if (t.Trim().Length > 0)
			{
				hs.Add(t.Trim());
			}
		}
	}

	// A weighted random pick among the set's pieces; null for a set without pieces.
	public PuzzlePieceSet.WeightedPiece nextWP
	{
		get
		{
			if (m_Pieces.Count == 0)
			{
				return null;
			}
			float fTotal = 0f;
			foreach (PuzzlePieceSet.WeightedPiece wp in m_Pieces)
			{
				fTotal += wp.m_Weight;
			}
			// Weights 1 and 3 give a total of 4. A roll of 2.5 becomes 1.5, then -1.5, so the
			// second piece is picked.
			float fRoll = Random.Range(0f, fTotal);
			foreach (PuzzlePieceSet.WeightedPiece wp in m_Pieces)
			{
				fRoll -= wp.m_Weight;
				if (fRoll < 0f)
				{
					return wp;
				}
			}
			// A roll equal to the total, which Random.Range can return, never drops below zero, so
			// it lands here.
			return m_Pieces[m_Pieces.Count - 1];
		}
	}

	public PuzzlePieceSet.WeightedPiece next { get { return nextWP; } }

	public void log(bool bOnBoard)
	{
		Debug.LogFormat("PieceSet {0} ({1}): {2} pieces, {3} colours, add-ons {4}, tags {5}", id, bOnBoard ? "board" : "fill",
			m_Pieces.Count, matchingTypes.Count, m_ModAddOns.Count, string.Join(",", tags.ToArray()));
	}
}
