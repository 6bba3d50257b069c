using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On levels with switch controls the board grows when a switch piece is destroyed: each switch
/// (BoardExpandSwitch) names the expansion it opens, and an expansion opens once. Opening one
/// pushes the full board into view and refills it.
/// </summary>
public class BoardExpansionManager : MonoBehaviour
{
	static BoardExpansionManager ms_Instance = null;

	HashSet<int> m_Triggered = new HashSet<int>();

	public int expansionCount { get; private set; }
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
		expansionCount = Puzzle.get.puzzleLevelData.puzzleLevel.m_SwitchControls.Count;
	}

	public bool IsTriggered(int nIndex)
	{
		return m_Triggered.Contains(nIndex);
	}

	/// <summary>
	/// Opens expansion nIndex; an index out of range (a switch never set up) or already open
	/// does nothing.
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
		if (nIndex < 0 || nIndex >= expansionCount || m_Triggered.Contains(nIndex))
			return false;
		m_Triggered.Add(nIndex);
		ZEventSystem.Raise(new PuzzleViewEvent(PuzzleViewEvent.actions.OverridePush_FullView));
		Puzzle.get.MatchThree_RequestFill();
		return true;
	}
}
