using UnityEngine;
using System;
using System.Collections.Generic;

// A named set of pieces a board spot or a fill draws from, and the nature of the spots that name it
// on the map. A set may inherit another by id: its own non-empty piece list replaces the inherited
// one, its add-ons and tags add to them, and its spot settings add to the inherited ones.
[Serializable]
public class PuzzlePieceSet
{
	[Serializable]
	public class WeightedPiece
	{
		public CommonLevelSetRes.ePrefabTypes m_PieceType;
		public float m_Weight = 1f;
		// Comma separated; a piece whose tags hold one of the set's exclusions ("PR+" in the round,
		// "PR-" after it) is left out.
		public string m_Tags = string.Empty;

		[NonSerialized]
		PuzzlePiece m_Prefab;

		public WeightedPiece()
		{
		}

		public WeightedPiece(PuzzlePiece ppPrefab)
		{
			m_Prefab = ppPrefab;
		}

		// The piece prefab: the one given, else the level set prefab for the type (which follows the
		// round's colour randomization).
		public PuzzlePiece prefab
		{
			get
			{
				if (m_Prefab != null)
				{
					return m_Prefab;
				}
				if (m_PieceType == CommonLevelSetRes.ePrefabTypes.Invalid || m_PieceType == CommonLevelSetRes.ePrefabTypes.FromFill)
				{
					return null;
				}
				GameObject go = Game.Get.levelSetPrefabs.getPrefab(m_PieceType);
				return go != null ? go.GetComponent<PuzzlePiece>() : null;
			}
		}

		public bool HasTag(string sTag)
		{
			if (string.IsNullOrEmpty(m_Tags) || string.IsNullOrEmpty(sTag))
			{
				return false;
			}
			foreach (string s in m_Tags.Split(','))
			{
				if (s.Trim() == sTag)
				{
					return true;
				}
			}
			return false;
		}
	}

	[Serializable]
	public class WeightedPieceMod
	{
		// Indexes PuzzleLevelGameRes.m_PieceAddOns, so the order must follow that list.
		public enum eMod
		{
			MysteryBox,
			RowClear,
			ColumnClear,
			Bomb,
			ColorBomb,
			TouchAIBomb,
			FallingBlocker,
			Sheep,
			BoardExpandSwitch,
		}

		public eMod m_ModType;
		public string m_Parameter = string.Empty;
		public float m_Percentage;
	}

	// What a spot that names this set on the map is.
	[Serializable]
	public class SpotSettings
	{
		public bool m_OffBoard;			// no spot: nothing is drawn or falls here
		public bool m_PassThru;			// no spot, but pieces fall through it
		public bool m_SteelBlocked;		// a spot that never holds a piece and never breaks
		public int m_Block;				// blocker layers; the spot holds no piece until they break
		public int m_Jelly;				// jelly layers under the piece, broken by matches on the spot
		public int m_Case;				// case layers around the piece; the piece can't move or match until broken
		public bool m_Frosted;
		public bool m_Multiply;			// pieces broken here score double
		public bool m_Path;
		public bool m_Basket;			// droppers are collected when they reach this spot

		public void Add(SpotSettings other)
		{
			if (other == null)
			{
				return;
			}
			m_OffBoard |= other.m_OffBoard;
			m_PassThru |= other.m_PassThru;
			m_SteelBlocked |= other.m_SteelBlocked;
			m_Block = Mathf.Max(m_Block, other.m_Block);
			m_Jelly = Mathf.Max(m_Jelly, other.m_Jelly);
			m_Case = Mathf.Max(m_Case, other.m_Case);
			m_Frosted |= other.m_Frosted;
			m_Multiply |= other.m_Multiply;
			m_Path |= other.m_Path;
			m_Basket |= other.m_Basket;
		}
	}

	public string m_ID;
	public string m_Inherit = string.Empty;
	public WeightedPiece[] m_Pieces = new WeightedPiece[0];
	public List<WeightedPieceMod> m_PieceAddOns = new List<WeightedPieceMod>();
	public SpotSettings m_Spot = new SpotSettings();
	public string m_Tags = string.Empty;
	public string m_BoardTags = string.Empty;
}
