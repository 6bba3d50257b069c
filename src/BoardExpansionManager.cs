using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On levels with switch controls the board grows when a switch piece is destroyed: each switch
/// (BoardExpandSwitch) names the expansion it opens (a level switch control's m_Index), and an
/// expansion opens once. Opening one pushes the full board into view, refills it and counts
/// toward a board-expansion objective.
/// </summary>
public class BoardExpansionManager : MonoBehaviour
{
	static BoardExpansionManager ms_Instance = null;

	HashSet<int> m_Triggered = new HashSet<int>();
	HashSet<int> m_Expansions = new HashSet<int>();

	public int expansionCount { get { return m_Expansions.Count; } }
	public int expansionsTriggered { get { return m_Triggered.Count; } }

	void Awake()
	{
		ms_Instance = this;
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
			ms_Instance = null;
	}

	public void BuildAll()
	{
		ms_Instance = this;
		m_Triggered.Clear();
		m_Expansions.Clear();
		// The switch is the game's piece add-on for it.
		PuzzlePieceMod pfSwitch = Puzzle.get.puzzleLevelGameRes.m_PieceAddOns[(int)PuzzlePieceSet.WeightedPieceMod.eMod.BoardExpandSwitch];
		foreach (PuzzleLevel.SwitchControl sc in Puzzle.get.puzzleLevelData.puzzleLevel.m_SwitchControls)
		{
			m_Expansions.Add(sc.m_Index);
			// The piece on the switch's spot carries it: breaking the piece opens the expansion.
			BoardSpot bs = Puzzle.get.GetBoardSpot(new CRPair(sc.m_Coords));
			if (bs != null && bs.puzzlePiece != null)
			{
				Prefabber.Build(pfSwitch.gameObject, bs.puzzlePiece.transform, true).GetComponent<BoardExpandSwitch>().Setup(bs.puzzlePiece, sc.m_Index.ToString());
			}
		}
	}

	public bool IsTriggered(int nIndex)
	{
		return m_Triggered.Contains(nIndex);
	}

	/// <summary>
	/// Opens expansion nIndex; an index the level has no switch control for (-1: a switch never
	/// set up) or one already open does nothing.
	/// </summary>
	public static void TriggerExpansion(int nIndex)
	{
		if (ms_Instance != null)
		{
			ms_Instance.Expand(nIndex);
		}
	}

	bool Expand(int nIndex)
	{
		if (!m_Expansions.Contains(nIndex) || m_Triggered.Contains(nIndex) || Puzzle.get == null || Puzzle.get.isRoundOver)
			return false;
		m_Triggered.Add(nIndex);
		ZEventSystem.Raise(new PuzzleViewEvent(PuzzleViewEvent.actions.OverridePush_FullView));
		Puzzle.get.MatchThree_RequestFill();
		Puzzle.get.puzzleLevelData.collectibleManager.collectible.Collect(Collectible.SpecialCaseCollectible.BoardExpansion, 1);
		return true;
	}
}
