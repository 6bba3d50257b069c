using UnityEngine;

/// <summary>
/// Sits on the level-set prefabs of pieces that are put together at run time: a basic piece of
/// some matching type with a special-piece mod attached. m_BasicPiecePrefab is the plain piece
/// they are built on.
/// </summary>
public class PuzzlePieceBuilder : MonoBehaviour
{
	public GameObject m_BasicPiecePrefab;

	/// <summary>
	/// Builds a copy of the basic piece under tParent with the given matching type and, unless the
	/// mod is invalid, the special piece of that mod type among the game's piece add-ons attached. With
	/// bResetLocal the copy sits at its parent's origin.
	/// </summary>
	public static GameObject MakePiece(GameObject basicPrefab, PuzzlePiece.eMatchingPieceType ePieceType, PuzzlePieceMod.eTypes eModType, Transform tParent, bool bResetLocal)
	{
		if (basicPrefab == null)
		{
			return null;
		}

		GameObject go = Prefabber.Build(basicPrefab, tParent, true);
		if (go == null)
		{
			return null;
		}
		if (bResetLocal)
		{
			AIUtils.ResetLocal(go.transform);
		}

		PuzzlePiece pp = go.GetComponent<PuzzlePiece>();
		if (pp != null)
		{
			pp.m_MatchingPieceType = ePieceType;
		}

		GameObject goSpecial = null;
		if (eModType != PuzzlePieceMod.eTypes.invalid && pp != null && Puzzle.get != null)
		{
			foreach (PuzzlePieceMod modPrefab in Puzzle.get.puzzleLevelGameRes.m_PieceAddOns)
			{
				if (modPrefab != null && modPrefab.m_Type == eModType)
				{
					goSpecial = pp.AttachSpecialPiece(modPrefab.gameObject);
					break;
				}
			}
		}

		// The special piece takes on the look of the piece type it was built for.
		ReplacePieceMesh replaceMesh = (goSpecial != null ? goSpecial : go).GetComponentInChildren<ReplacePieceMesh>();
		if (replaceMesh != null)
		{
			replaceMesh.ReplaceMesh(ePieceType, eModType);
		}
		return go;
	}
}
