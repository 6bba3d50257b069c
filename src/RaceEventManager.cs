using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// While a race is running, puts the race's collectible piece on the board once the board has
/// settled after a fill, up to m_PiecesPerRound pieces in each round.
/// </summary>
public class RaceEventManager : MonoBehaviour
{
	public static RaceEventManager instance { get; private set; }

	// The race piece (a PuzzlePiece prefab); no race piece, no placing.
	public PuzzlePiece m_RacePiecePrefab;
	public int m_PiecesPerRound = 1;
	public bool m_RaceActive = false;

	Puzzle m_RoundPuzzle = null;
	int m_nPlacedThisRound = 0;

	void OnEnable()
	{
		instance = this;
	}

	void OnDisable()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public bool TryPlacePiece()
	{
		Puzzle puzzle = Puzzle.get;
		if (!m_RaceActive || m_RacePiecePrefab == null || puzzle == null)
		{
			return false;
		}
		// A new round starts the count again.
		if (m_RoundPuzzle != puzzle)
		{
			m_RoundPuzzle = puzzle;
			m_nPlacedThisRound = 0;
		}
		return m_nPlacedThisRound < m_PiecesPerRound && FindSpots(puzzle).Count > 0;
	}

	public IEnumerator crPlacePiece()
	{
		Puzzle puzzle = Puzzle.get;
		List<BoardSpot> spots = FindSpots(puzzle);
		if (spots.Count == 0)
		{
			yield break;
		}
		++m_nPlacedThisRound;

		BoardSpot bs = spots[Random.Range(0, spots.Count)];
		bs.puzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
		bs.puzzlePiece.Die(false);
		BoardModsAndPiece bmp = new BoardModsAndPiece(new PuzzlePieceSet.WeightedPiece(m_RacePiecePrefab));
		puzzle.MakePiece(bs.coordinates, bmp, puzzle.GetPieceDepth(), false, true);
		puzzle.RebuildPotentialMoves();
		yield break;
	}

	// Visible spots holding a plain selectable piece, which the race piece may take.
	List<BoardSpot> FindSpots(Puzzle puzzle)
	{
		List<BoardSpot> spots = new List<BoardSpot>();
		foreach (BoardSpot bs in puzzle.board)
		{
			if (bs == null || !bs.isVisible || !bs.swappable)
				continue;
			PuzzlePiece pp = bs.puzzlePiece;
			if (pp != null && pp.IsMatchingType && pp.IsSelectable && pp.specialPieceLogicMod == null && !pp.IsMoving)
			{
				spots.Add(bs);
			}
		}
		return spots;
	}
}
