using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The round's objective count. Each sub-requirement of the level's collectible requirement
/// becomes a sub with a count left. Customer orders are worked one customer at a time (the next
/// one queued behind); every other objective has all its subs active from the start.
/// Progress comes from the board's events: destroyed pieces (customer orders, droppers), cakes
/// finished, ice blocks broken, climbers escaped, pies served, path followers home, the boss
/// beaten; board reveals and walkers report through Collect.
/// </summary>
public class Collectible
{
	/// <summary>
	/// Things other than a piece type that an objective can ask for.
	/// </summary>
	public enum SpecialCaseCollectible
	{
		None,
		Dropper,
		Cake,
		BoardReveal,
		PathFollower,
		Ice,
		Climber,
		Pie,
		Walker,
		Boss,
		BoardExpansion,
	}

	public class sub
	{
		public sub(PuzzleLevel.CollectibleRequirement.SubRequirement sr)
		{
			subRequirement = sr;
			left = sr.m_Count;
		}

		public PuzzleLevel.CollectibleRequirement.SubRequirement subRequirement { get; private set; }
		public int left;

		/// <summary>
		/// Droppers in play for this sub: on the board or queued to drop in.
		/// </summary>
		public int droppersOnBoard
		{
			get
			{
				Puzzle puzzle = Puzzle.get;
				if (puzzle == null)
				{
					return 0;
				}
				return CountDroppers(false) + puzzle.puzzleLevelData.dropperInserts.Count;
			}
		}

		public int DroppersVisibleOnBoard()
		{
			return CountDroppers(true);
		}

		int CountDroppers(bool bVisibleOnly)
		{
			int n = 0;
			Puzzle puzzle = Puzzle.get;
			if (puzzle == null || puzzle.allPieces == null)
			{
				return 0;
			}
			foreach (PuzzlePiece pp in puzzle.allPieces)
			{
				if (pp == null || !pp.IsDropper)
					continue;
				if (bVisibleOnly && (pp.boardSpot == null || !pp.boardSpot.isVisible))
					continue;
				++n;
			}
			return n;
		}

		/// <summary>
		/// An order lists the piece types it wants by name ("p1") in m_ValidSpawns.
		/// </summary>
		public bool Matches(PuzzlePiece pp)
		{
			return subRequirement.m_ValidSpawns != null && subRequirement.m_ValidSpawns.Contains(pp.m_MatchingPieceType.ToString());
		}
	}

	PuzzleLevelData m_LevelData;
	ZEventBank m_EventBank;
	bool m_bProgressThisMove = false;

	public Collectible(PuzzleLevel.CollectibleRequirement req, PuzzleLevelData levelData)
	{
		requirement = req;
		m_LevelData = levelData;
		kind = KindOf(req.m_Type);
		activeSubs = new List<sub>();
		nextSubs = new List<sub>();
		newFirstCustomer = true;

		if (!isCustomer)
		{
			// Every sub counts from the start.
			if (req.m_Requirements != null)
			{
				foreach (PuzzleLevel.CollectibleRequirement.SubRequirement sr in req.m_Requirements)
				{
					activeSubs.Add(new sub(sr));
				}
				subLevel = req.m_Requirements.Count;
			}
		}

		m_EventBank = new ZEventBank(new[] {
			ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent),
			ZEventBank.Listener<PuzzleMoveCompleteEvent>(OnPuzzleMoveCompleteEvent),
			ZEventBank.Listener<PuzzlePieceDestroyed>(OnPuzzlePieceDestroyed),
			ZEventBank.Listener<CakeEvent>(OnCakeEvent),
			ZEventBank.Listener<IceBlockEvent>(OnIceBlockEvent),
			ZEventBank.Listener<ClimberEvent>(OnClimberEvent),
			ZEventBank.Listener<PieEvent>(OnPieEvent),
			ZEventBank.Listener<PathFollowerEvent>(OnPathFollowerEvent),
			ZEventBank.Listener<BossEvent>(OnBossEvent),
			ZEventBank.Listener<PuzzleDestroyedEvent>(OnPuzzleDestroyedEvent),
		});
	}

	public PuzzleLevel.CollectibleRequirement requirement { get; private set; }
	public SpecialCaseCollectible kind { get; private set; }

	// Subs being worked now, and (customer orders) the customer queued behind them.
	public List<sub> activeSubs { get; private set; }
	public List<sub> nextSubs { get; private set; }
	// How many requirements have been made active.
	public int subLevel { get; private set; }

	public bool isCustomer { get { return requirement.m_Type == PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder; } }
	public bool isSousChef { get { return requirement.m_Type.ToString() == "SousChef"; } }
	// True for the first customer the order UI builds after the orders start.
	public bool newFirstCustomer { get; set; }
	// Moves in a row the active order has gone without progress.
	public int movesActive { get; private set; }
	// Everything collected this round.
	public int collected { get; private set; }
	public bool started { get; private set; }

	/// <summary>
	/// The objective is met when every requirement has been made active and none has any left.
	/// A level with no requirements (a score level) is never met here.
	/// </summary>
	public bool complete
	{
		get
		{
			if (requirement.m_Requirements == null || requirement.m_Requirements.Count == 0)
				return false;
			if (subLevel < requirement.m_Requirements.Count || nextSubs.Count > 0)
				return false;
			return left == 0;
		}
	}

	public int left
	{
		get
		{
			int n = 0;
			foreach (sub s in activeSubs)
				n += s.left;
			foreach (sub s in nextSubs)
				n += s.left;
			if (requirement.m_Requirements != null)
			{
				for (int i = subLevel + nextSubs.Count; i < requirement.m_Requirements.Count; ++i)
					n += requirement.m_Requirements[i].m_Count;
			}
			return n;
		}
	}

	/// <summary>
	/// How many active customer-order subs still want this piece.
	/// </summary>
	public int MatchesActiveCustomerOrder(PuzzlePiece pp)
	{
		if (!isCustomer || pp == null)
		{
			return 0;
		}
		int n = 0;
		foreach (sub s in activeSubs)
		{
			if (s.left > 0 && s.Matches(pp))
				++n;
		}
		return n;
	}

	/// <summary>
	/// Counts nCount of a special collectible toward the objective, if the objective asks for it.
	/// Returns how many were counted.
	/// </summary>
	public int Collect(SpecialCaseCollectible eKind, int nCount)
	{
		if (eKind == SpecialCaseCollectible.None || eKind != kind)
		{
			return 0;
		}
		int nCounted = 0;
		foreach (sub s in activeSubs)
		{
			while (nCount > 0 && s.left > 0)
			{
				--s.left;
				--nCount;
				++nCounted;
			}
		}
		Counted(nCounted);
		return nCounted;
	}

	/// <summary>
	/// Starts the customer queue: the first customer is queued and made active at once, and the
	/// next one queued behind it.
	/// </summary>
	public void Begin()
	{
		if (started)
		{
			return;
		}
		started = true;
		if (isCustomer)
		{
			QueueNext();
			Advance();
		}
	}

	void Counted(int nCounted)
	{
		if (nCounted <= 0)
		{
			return;
		}
		collected += nCounted;
		m_bProgressThisMove = true;
		movesActive = 0;
		Raise(CollectibleUpdateEvent.eAction.collected);

		if (isCustomer)
		{
			bool bOrderDone = true;
			foreach (sub s in activeSubs)
			{
				if (s.left > 0)
					bOrderDone = false;
			}
			if (bOrderDone)
			{
				Advance();
			}
		}
		if (Puzzle.get != null)
		{
			m_LevelData.CalcMicroEventsLeft();
		}
	}

	// The queued customer becomes the active one and the following customer is queued.
	void Advance()
	{
		activeSubs = nextSubs;
		nextSubs = new List<sub>();
		movesActive = 0;
		if (activeSubs.Count > 0)
		{
			QueueNext();
		}
	}

	void QueueNext()
	{
		List<PuzzleLevel.CollectibleRequirement.SubRequirement> asr = requirement.m_Requirements;
		if (asr == null || subLevel >= asr.Count)
		{
			return;
		}
		List<sub> subs = new List<sub>();
		subs.Add(new sub(asr[subLevel]));
		++subLevel;
		nextSubs = subs;
		Raise(CollectibleUpdateEvent.eAction.queued);
	}

	void Raise(CollectibleUpdateEvent.eAction eAction)
	{
		ZEventSystem.Raise(new CollectibleUpdateEvent(this, eAction));
	}

	static SpecialCaseCollectible KindOf(PuzzleLevel.CollectibleRequirement.CTypes eType)
	{
		switch (eType)
		{
			case PuzzleLevel.CollectibleRequirement.CTypes.Egg: return SpecialCaseCollectible.Dropper;
			case PuzzleLevel.CollectibleRequirement.CTypes.Decorate: return SpecialCaseCollectible.Cake;
			case PuzzleLevel.CollectibleRequirement.CTypes.BoardReveal: return SpecialCaseCollectible.BoardReveal;
			case PuzzleLevel.CollectibleRequirement.CTypes.BuildPath: return SpecialCaseCollectible.PathFollower;
		}
		// The obstacle objectives share their names with the special cases (Ice, Climber, ...).
		SpecialCaseCollectible eKind;
		if (System.Enum.TryParse(eType.ToString(), out eKind))
		{
			return eKind;
		}
		return SpecialCaseCollectible.None;
	}

	//------------------------------------------------------------------------------
	// Events

	void OnPuzzlePresentationEvent(PuzzlePresentationEvent e)
	{
		if (e.type == PuzzlePresentationEvent.types.Starting)
		{
			Begin();
		}
	}

	void OnPuzzleMoveCompleteEvent(PuzzleMoveCompleteEvent e)
	{
		Begin();
		if (!m_bProgressThisMove && activeSubs.Count > 0)
		{
			++movesActive;
			Raise(CollectibleUpdateEvent.eAction.moveNoProgress);
		}
		m_bProgressThisMove = false;
	}

	void OnPuzzlePieceDestroyed(PuzzlePieceDestroyed e)
	{
		PuzzlePiece pp = e.pp;
		if (pp == null || e.type == PuzzlePieceDestroyed.types.replaced || pp.m_DieMode == PuzzlePiece.eDieModes.silent)
		{
			return;
		}
		if (pp.IsDropper)
		{
			Collect(SpecialCaseCollectible.Dropper, 1);
			return;
		}
		if (!isCustomer)
		{
			return;
		}
		// A piece counts once, for the first active sub that still wants it.
		foreach (sub s in activeSubs)
		{
			if (s.left > 0 && s.Matches(pp))
			{
				--s.left;
				Counted(1);
				break;
			}
		}
	}

	void OnCakeEvent(CakeEvent e)
	{
		if (e.action == CakeEvent.eActions.finish)
			Collect(SpecialCaseCollectible.Cake, 1);
	}

	void OnIceBlockEvent(IceBlockEvent e)
	{
		if (e.action == IceBlockEvent.eActions.destroyed)
			Collect(SpecialCaseCollectible.Ice, 1);
	}

	void OnClimberEvent(ClimberEvent e)
	{
		// A climber that reaches its rope jumps off the board: it is saved.
		if (e.action == ClimberEvent.eActions.jump)
			Collect(SpecialCaseCollectible.Climber, 1);
	}

	void OnPieEvent(PieEvent e)
	{
		if (e.action == PieEvent.eActions.destroyed)
			Collect(SpecialCaseCollectible.Pie, 1);
	}

	void OnPathFollowerEvent(PathFollowerEvent e)
	{
		if (e.action == PathFollowerEvent.eActions.destroyed)
			Collect(SpecialCaseCollectible.PathFollower, 1);
	}

	void OnBossEvent(BossEvent e)
	{
		if (e.action == BossEvent.eActions.finish)
			Collect(SpecialCaseCollectible.Boss, 1);
	}

	void OnPuzzleDestroyedEvent(PuzzleDestroyedEvent e)
	{
		ClearListeners();
	}

	public void ClearListeners()
	{
		if (m_EventBank != null)
		{
			m_EventBank.RemoveAll();
			m_EventBank = null;
		}
	}
}
