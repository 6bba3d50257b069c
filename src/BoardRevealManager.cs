using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places a board-reveal level's hidden items and reveals each once its cells are uncovered.
/// The items come from the objective's sub-requirements: each of their m_ValidSpawns is
/// "col:row:Type", the item's top-left cell and its type (size from the objective's reveal info,
/// 1x1 without it). Each item revealed counts toward the objective.
/// </summary>
public class BoardRevealManager : MonoBehaviour
{
	public HashSet<BoardReveal> m_pHiddenBoardReveals { get; private set; }
	public List<BoardReveal> m_pRevealed { get; private set; }
	ZEventBank m_EventBank = null;

	public void BuildAll()
	{
		m_pHiddenBoardReveals = new HashSet<BoardReveal>();
		m_pRevealed = new List<BoardReveal>();

		Puzzle puzzle = Puzzle.get;
		ObjectiveBoardRevealRes res = ObjectiveResManager.instance != null ?
			ObjectiveResManager.instance.GetLoadedObjectiveRes(PuzzleLevel.CollectibleRequirement.CTypes.BoardReveal.ToString()) as ObjectiveBoardRevealRes : null;

		foreach (PuzzleLevel.CollectibleRequirement.SubRequirement sr in puzzle.puzzleLevelData.puzzleLevel.m_CollectibleInfo.m_Requirements)
		{
			if (sr.m_ValidSpawns == null)
				continue;
			foreach (string sSpawn in sr.m_ValidSpawns)
			{
				string[] parts = sSpawn.Split(':');
				BoardReveal.Type eType = BoardReveal.Type.Small;
				if (parts.Length > 2)
					eType = (BoardReveal.Type)System.Enum.Parse(typeof(BoardReveal.Type), parts[2].Trim());

				ObjectiveBoardRevealRes.RevealInfo info = res != null ? res.GetRevealInfo(eType) : null;
				int nWidth = info != null ? info.m_Width : 1;
				int nHeight = info != null ? info.m_Height : 1;
				CRPair crTopLeft = new CRPair(sSpawn);
				CRPair crBottomRight = crTopLeft;
				crBottomRight.row += nHeight - 1;
				crBottomRight.col += nWidth - 1;

				BoardReveal br = new BoardReveal(eType, new CRBlock(new CRPair[] { crTopLeft, crBottomRight }));
				Vector3 vTL = puzzle.GetBoardSpot(crTopLeft).localPosition;
				Vector3 vBR = puzzle.GetBoardSpot(crBottomRight).localPosition;
				GameObject go = info != null && info.m_Prefab != null ? Prefabber.Build(info.m_Prefab, puzzle.transform, true) : null;
				if (go == null)
				{
					go = new GameObject("BoardReveal " + eType);
					go.transform.SetParent(puzzle.transform, false);
				}
				// The item lies on the board under its cells' covers from the start, the objective to uncover.
				go.transform.localPosition = (vTL + vBR) / 2;
				br.view = go;
				m_pHiddenBoardReveals.Add(br);
			}
		}

		m_EventBank = new ZEventBank(new[] {
			ZEventBank.Listener<PuzzleMoveCompleteEvent>(OnPuzzleMoveCompleteEvent),
			ZEventBank.Listener<DestroyBlockEvent>(OnDestroyBlockEvent),
		});
	}

	/// <summary>
	/// Reveals every item now uncovered; returns how many.
	/// </summary>
	public int CheckReveals()
	{
		if (m_pHiddenBoardReveals == null)
			return 0;
		List<BoardReveal> now = new List<BoardReveal>();
		foreach (BoardReveal br in m_pHiddenBoardReveals)
		{
			if (br.CanReveal())
				now.Add(br);
		}
		foreach (BoardReveal br in now)
		{
			m_pHiddenBoardReveals.Remove(br);
			m_pRevealed.Add(br);
			br.Reveal();
			Puzzle.get.puzzleLevelData.collectibleManager.collectible.Collect(Collectible.SpecialCaseCollectible.BoardReveal, 1);
		}
		return now.Count;
	}

	void OnPuzzleMoveCompleteEvent(PuzzleMoveCompleteEvent e)
	{
		CheckReveals();
	}

	void OnDestroyBlockEvent(DestroyBlockEvent e)
	{
		CheckReveals();
	}

	void OnDestroy()
	{
		if (m_EventBank != null)
		{
			m_EventBank.RemoveAll();
			m_EventBank = null;
		}
	}
}
