using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The piece prefabs every level set shares, by type, and the prefabs of special-piece combos.
/// The coloured gems (m_RandomizedTypes) can swap prefabs for a round, so the same level shows
/// its colours in another order.
/// </summary>
public class CommonLevelSetRes : ScriptableObject
{
	public enum ePrefabTypes
	{
		Invalid,
		DummyPiece,
		FromFill,
		p1,
		p2,
		p3,
		p4,
		p5,
		p6,
		RowClear,
		ColumnClear,
		Bomb,
		ColorBomb,
		TouchAIBomb,
		GrowingGem,
		MysteryBox,
		Blocker,
		Climber,
		ClimberRope,
		Dropper,
		Walker,
	}

	public enum eComboPrefabTypes
	{
		Invalid,
		FatRowClear,
		FatColumnClear,
		RowAndColumnClear,
		DoubleBomb,
		DoubleColorBomb,
		ReplaceColorBomb,
		ReplaceAIBomb,
		DoubleAIBomb,
	}

	[Serializable]
	public class PrefabInfo
	{
		public ePrefabTypes m_Type;
		public GameObject m_Prefab;
	}

	[Serializable]
	public class ComboPrefabInfo
	{
		public eComboPrefabTypes m_Type;
		public GameObject m_Prefab;
	}

	public GameObject m_MatchBorder;
	public List<PrefabInfo> m_Prefabs = new List<PrefabInfo>();
	public List<ComboPrefabInfo> m_ComboPrefabs = new List<ComboPrefabInfo>();
	public List<ePrefabTypes> m_RandomizedTypes = new List<ePrefabTypes>
	{
		ePrefabTypes.p1, ePrefabTypes.p2, ePrefabTypes.p3, ePrefabTypes.p4, ePrefabTypes.p5, ePrefabTypes.p6
	};

	// Which type's prefab each randomized type shows this round; empty means each shows its own.
	private Dictionary<ePrefabTypes, ePrefabTypes> m_Randomized = new Dictionary<ePrefabTypes, ePrefabTypes>();

	public void Randomize()
	{
		List<ePrefabTypes> shuffled = new List<ePrefabTypes>(m_RandomizedTypes);
		AIUtils.Shuffle(shuffled);
		m_Randomized.Clear();
		for (int i = 0; i < m_RandomizedTypes.Count; i++)
		{
			m_Randomized[m_RandomizedTypes[i]] = shuffled[i];
		}
	}

	public void Derandomize()
	{
		m_Randomized.Clear();
	}

	public GameObject getPrefab(ePrefabTypes eType, bool bRandomized = true)
	{
		ePrefabTypes eShown;
		if (bRandomized && m_Randomized.TryGetValue(eType, out eShown))
		{
			eType = eShown;
		}
		foreach (PrefabInfo info in m_Prefabs)
		{
			if (info.m_Type == eType)
			{
				return info.m_Prefab;
			}
		}
		return null;
	}

	public GameObject getComboPrefab(eComboPrefabTypes eType)
	{
		foreach (ComboPrefabInfo info in m_ComboPrefabs)
		{
			if (info.m_Type == eType)
			{
				return info.m_Prefab;
			}
		}
		return null;
	}

	/// <summary>
	/// The type that shows this prefab this round; false when none or more than one does.
	/// </summary>
	public bool TryGetUniquePrefabType(GameObject prefab, out ePrefabTypes eType)
	{
		eType = ePrefabTypes.Invalid;
		if (prefab == null)
		{
			return false;
		}
		int nFound = 0;
		foreach (ePrefabTypes eEach in Enum.GetValues(typeof(ePrefabTypes)))
		{
			if (eEach != ePrefabTypes.Invalid && getPrefab(eEach) == prefab)
			{
				eType = eEach;
				nFound++;
			}
		}
		if (nFound != 1)
		{
			eType = ePrefabTypes.Invalid;
			return false;
		}
		return true;
	}
}
