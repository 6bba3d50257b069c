using System.Collections.Generic;
using System;

/// <summary>
/// PuzzlePiece logic specific to MatchThreeMod
/// </summary>
[Serializable]
public class GlobalLogic
{
	// these are ONE-SIDED
	// A limited removal will not (directly) remove pieces from a group
	// A limited removal can (directly) remove pieces from the board
	//
	// This variable holds the types of pieces that have limited removal
	public List<PuzzlePieceMod.eTypes> m_LimitedRemoval;

	// The acceleration of a piece as it's falling.
	public float m_PPAcc = 20.0f;

	// The terminal velocity of a piece as it's falling.
	public float m_PPTermSpd = 40.0f;

	// Used to delay the 'ripple' of a chain
	public float m_ChainPieceToPieceDelay;

	// Used to define special pieces and their behaviors
	public List<SpecialPieceLogic> m_SpecialPieceLogic;

	// built in build()
	public Dictionary<PuzzlePieceMod.eTypes, SpecialPieceLogic> splDict
	{
		get;
		private set;
	}

	/// <summary>
	/// Holds m_LimitedRemoval plus every type covered by m_SpecialPieceLogic.
	/// </summary>
	public HashSet<PuzzlePieceMod.eTypes> limitedRemoval
	{
		get;
		private set;
	}

	// all the types of pieces that will chain the boosts
	public HashSet<PuzzlePieceMod.eTypes> specialPieceChaining
	{
		get;
		private set;
	}

	/// <summary>
	/// Must run before the three properties below are read, since they stay null until then. Each
	/// call rebuilds them from scratch out of the serialized lists, and a null m_LimitedRemoval
	/// makes the HashSet constructor throw.
	/// </summary>
	public void Build()
	{
		limitedRemoval = new HashSet<PuzzlePieceMod.eTypes>(m_LimitedRemoval);

		specialPieceChaining = new HashSet<PuzzlePieceMod.eTypes>();

		splDict = new Dictionary<PuzzlePieceMod.eTypes, SpecialPieceLogic>();

		// Every enum value gets a key mapped to null, so splDict[type] never throws for a known
		// type. A null result means the type has no special logic.
		foreach (PuzzlePieceMod.eTypes ePieceType in AIUtils.GetEnumValues<PuzzlePieceMod.eTypes>())
		{
			splDict[ePieceType] = null;
		}

		foreach (SpecialPieceLogic splEntry in m_SpecialPieceLogic)
		{
			foreach (PuzzlePieceMod.eTypes ePieceType in splEntry.m_Types)
			{
				// Every type named by a special piece also gets limited removal, on top of the
				// types listed in m_LimitedRemoval.
				limitedRemoval.Add(ePieceType);
				// If a type appears in more than one entry, the later entry in m_SpecialPieceLogic
				// wins.
				splDict[ePieceType] = splEntry;

				if(splEntry.m_SelectableFromChainMod)
				{
					specialPieceChaining.Add(ePieceType);
				}
			}
		}
	}

	[Serializable]
	public class SpecialPieceLogic //warning, keep this in sync with PuzzlePieceMod.cs syncLogic
	{
		public string m_ID;

		// There can be multiple enum assigned to the same SPL
		public List<PuzzlePieceMod.eTypes> m_Types;

		// The amount of mods needed to active the SPL
		public float m_ScoreProgression;

		// if true, There are only 2 types: left/right, up/down
		// The firstMatch always determine the type
		public bool m_Directional;

		// Used to delay the 'ripple' of a chain
		public float m_PieceToPieceDelay;

		// How it will trigger if hit by another piece/SPL
		public eTriggerType m_TriggerOnChainHit;

		// How it will trigger if it is directly hit
		public eTriggerType m_TriggerOnDirectHit;

		// How it will trigger if it above\below another SPL
		public eTriggerType m_TriggerOnAboveBelow;

		// How it will trigger if it left\right of another SPL
		public eTriggerType m_TriggerOnLeftRight;

		// if true, it will trigger if part of a chain even of one
		public bool m_TriggerOnChainOne;

		// if true, it will trigger as the last possible action of the round (and ignore all other requests).
		public bool m_TriggerOnEndOfRound;

		// If true, will ignore SelectablePieceMod pending fill handling. This primarily is used for stuff that shouldn't wiat on a chain to fall.
		public bool m_NoFillWait;

		// If this SPL is interacted with, will it override the die mode and how
		public PuzzlePiece.eDieModes m_DieModeOverride;

		// Can this SPL be selected (for plays and such).
		public bool m_SelectableFromChainMod;
		
		// Can this SPL destroy the block that are in the adjacents (for chain QST rule)
		public bool m_DestroyAdjacentBlockers;

		public bool m_DelayTrigger;

		public int m_Priority;

		// If you trigger it's SPL next to it, it still goes dark and doesn't trigger
		public bool m_KeepDarkOnSideTrigger;
	}
}
