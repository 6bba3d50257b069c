using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives a special piece the look of the piece type (and mod) it was made from: picks the mesh
/// and material listed for that pair, or replaces the sprite of a sprite-drawn piece.
/// </summary>
public class ReplacePieceMesh : MonoBehaviour
{
	[System.Serializable]
	public class MeshInfo
	{
		public PuzzlePiece.eMatchingPieceType m_PieceType;
		// invalid matches any mod.
		public PuzzlePieceMod.eTypes m_ModType = PuzzlePieceMod.eTypes.invalid;
		public Mesh m_Mesh;
		public Material m_Material;
	}

	public MeshFilter m_MeshFilter;
	public MeshRenderer m_MeshRenderer;
	public SpriteRenderer m_SpriteRenderer;
	public List<MeshInfo> m_Meshes = new List<MeshInfo>();

	public PuzzlePiece.eMatchingPieceType pieceType { get; private set; }
	public PuzzlePieceMod.eTypes modType { get; private set; }

	/// <summary>
	/// An entry naming the exact mod wins over one for any mod; returns false when nothing is
	/// listed for the piece type, leaving the current mesh.
	/// </summary>
	public bool ReplaceMesh(PuzzlePiece.eMatchingPieceType ePieceType, PuzzlePieceMod.eTypes eModType)
	{
		pieceType = ePieceType;
		modType = eModType;

		MeshInfo found = null;
		foreach (MeshInfo info in m_Meshes)
		{
			if (info.m_PieceType != ePieceType)
				continue;
			if (info.m_ModType == eModType)
			{
				found = info;
				break;
			}
			if (info.m_ModType == PuzzlePieceMod.eTypes.invalid && found == null)
			{
				found = info;
			}
		}
		if (found == null)
		{
			return false;
		}

		if (m_MeshFilter != null && found.m_Mesh != null)
		{
			m_MeshFilter.sharedMesh = found.m_Mesh;
		}
		if (m_MeshRenderer != null && found.m_Material != null)
		{
			m_MeshRenderer.sharedMaterial = found.m_Material;
		}
		return true;
	}

	/// <summary>
	/// A null sprite hides the piece's own picture (the mystery box clears it while its contents
	/// spin).
	/// </summary>
	public void ReplaceSprite(Sprite sprite)
	{
		if (m_SpriteRenderer == null)
		{
			m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
		}
		if (m_SpriteRenderer != null)
		{
			m_SpriteRenderer.sprite = sprite;
		}
	}
}
