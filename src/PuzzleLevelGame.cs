using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main game's levels: its chapters (level sets) in order, each listing its puzzles and the
/// quests of its viral gate. Levels are counted over the whole game from zero; map nodes count
/// the levels and, after each gated chapter's last level, its gate.
/// </summary>
public class PuzzleLevelGame : ScriptableObject
{
	/// <summary>
	/// How players fared on a level: fail counts at evenly spaced percentiles of players, from the
	/// 0th to the 100th.
	/// </summary>
	[Serializable]
	public class AggregateData
	{
		public int m_LevelIndex;
		public List<int> m_FailCounts = new List<int>();

		public bool isValid
		{
			get { return m_FailCounts != null && m_FailCounts.Count >= 2; }
		}

		public int CalcFailCountFromPercentile(int nPercentile)
		{
			if (!isValid)
			{
				return 0;
			}
			float fPos = Mathf.Clamp(nPercentile, 0, 100) / 100f * (m_FailCounts.Count - 1);
			int nLow = Mathf.FloorToInt(fPos);
			int nHigh = Mathf.Min(nLow + 1, m_FailCounts.Count - 1);
			return Mathf.RoundToInt(Mathf.Lerp(m_FailCounts[nLow], m_FailCounts[nHigh], fPos - nLow));
		}
	}

	public List<PuzzleLevelSet> m_Chapters = new List<PuzzleLevelSet>();
	public List<AggregateData> m_AggregateData = new List<AggregateData>();

	private static readonly AggregateData ms_NoData = new AggregateData();

	public int levelCount
	{
		get
		{
			int nCount = 0;
			foreach (PuzzleLevelSet chapter in m_Chapters)
			{
				nCount += chapter.m_PuzzleCount;
			}
			return nCount;
		}
	}

	public int nodeCount
	{
		get
		{
			int nCount = 0;
			foreach (PuzzleLevelSet chapter in m_Chapters)
			{
				nCount += chapter.nodeCount;
			}
			return nCount;
		}
	}

	/// <summary>
	/// The chapter holding the level; a level past the end is in the last chapter.
	/// </summary>
	public int getLevelSetIndex(int nLevelIndex)
	{
		int nFirst = 0;
		for (int i = 0; i < m_Chapters.Count; i++)
		{
			nFirst += m_Chapters[i].m_PuzzleCount;
			if (nLevelIndex < nFirst)
			{
				return i;
			}
		}
		return m_Chapters.Count - 1;
	}

	public int GetChapterFirstLevelIndex(int nChapter)
	{
		int nFirst = 0;
		for (int i = 0; i < nChapter && i < m_Chapters.Count; i++)
		{
			nFirst += m_Chapters[i].m_PuzzleCount;
		}
		return nFirst;
	}

	public string CalcPuzzleLevelPath(int nLevelIndex)
	{
		int nChapter = getLevelSetIndex(nLevelIndex);
		return m_Chapters[nChapter].m_Puzzles[nLevelIndex - GetChapterFirstLevelIndex(nChapter)];
	}

	/// <summary>
	/// The level a map node stands for; a viral gate stands for its chapter's last level.
	/// </summary>
	public int GetNodeLevelIndex(int nNode)
	{
		int nFirstNode = 0;
		int nFirstLevel = 0;
		foreach (PuzzleLevelSet chapter in m_Chapters)
		{
			if (nNode < nFirstNode + chapter.nodeCount)
			{
				return nFirstLevel + Mathf.Min(nNode - nFirstNode, chapter.m_PuzzleCount - 1);
			}
			nFirstNode += chapter.nodeCount;
			nFirstLevel += chapter.m_PuzzleCount;
		}
		return nFirstLevel - 1;
	}

	public bool IsNodeViralGate(int nNode)
	{
		int nFirstNode = 0;
		foreach (PuzzleLevelSet chapter in m_Chapters)
		{
			if (nNode < nFirstNode + chapter.nodeCount)
			{
				return chapter.hasViralGateLock && nNode - nFirstNode == chapter.m_PuzzleCount;
			}
			nFirstNode += chapter.nodeCount;
		}
		return false;
	}

	/// <summary>
	/// The map node of a level (or, for its gate, of the gate after it).
	/// </summary>
	public int GetLevelNodeIndex(int nLevelIndex, bool bViralGate)
	{
		int nChapter = getLevelSetIndex(nLevelIndex);
		int nNode = nLevelIndex;
		for (int i = 0; i < nChapter; i++)
		{
			nNode += m_Chapters[i].hasViralGateLock ? 1 : 0;
		}
		return nNode + (bViralGate ? 1 : 0);
	}

	public AggregateData GetAggregateData(int nLevelIndex)
	{
		foreach (AggregateData data in m_AggregateData)
		{
			if (data.m_LevelIndex == nLevelIndex)
			{
				return data;
			}
		}
		return ms_NoData;
	}
}
