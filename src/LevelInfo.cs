using UnityEngine;

/// <summary>
/// One level of the main game as the map and the puzzle see it: where it sits (global index,
/// chapter, index within the chapter) and what it loads. Each GetLevelInfo call gives a fresh
/// object, so switching one to its quest (DoQuest) leaves other holders unchanged.
/// </summary>
public class LevelInfo
{
	private const string QUESTS_COMPLETED_KEY = "NumQuestsCompleted";

	public PuzzleLevelGame puzzleLevelGame { get; private set; }
	public PuzzleLevelSet puzzleLevelSet { get; private set; }

	// Zero-based over the whole game.
	public int levelIndex { get; private set; }
	// Zero-based chapter.
	public int levelSetIndex { get; private set; }
	// Zero-based within the chapter.
	public int levelIndexWithinSet { get; private set; }
	// One-based, as players count levels.
	public int level { get { return levelIndex + 1; } }

	public bool isQuest { get; private set; }
	public int questIndex { get; private set; }

	private PuzzleLevel m_PuzzleLevel;

	private LevelInfo(PuzzleLevelGame game, int nLevelIndex)
	{
		puzzleLevelGame = game;
		levelIndex = nLevelIndex;
		levelSetIndex = game.getLevelSetIndex(nLevelIndex);
		levelIndexWithinSet = nLevelIndex - game.GetChapterFirstLevelIndex(levelSetIndex);
		puzzleLevelSet = game.m_Chapters[levelSetIndex];
	}

	/// <summary>
	/// Null for an index outside the game's levels.
	/// </summary>
	public static LevelInfo GetLevelInfo(int nLevelIndex)
	{
		return GetLevelInfo(Game.Get.puzzleLevelGame, nLevelIndex);
	}

	public static LevelInfo GetLevelInfo(PuzzleLevelGame game, int nLevelIndex)
	{
		if (game == null || nLevelIndex < 0 || nLevelIndex >= game.levelCount)
		{
			return null;
		}
		return new LevelInfo(game, nLevelIndex);
	}

	public bool isLastLevelOfChapter
	{
		get { return levelIndexWithinSet == puzzleLevelSet.m_PuzzleCount - 1; }
	}

	// The chapter ends in a viral gate whose quests must be played to go on.
	public bool hasQuests
	{
		get { return puzzleLevelSet.hasViralGateLock; }
	}

	public bool isCurrentLevel
	{
		get
		{
			ProgressTracking.Level maxLevel = Game.Get.progressTracking.maxLevel;
			int nCurrent = (maxLevel != null && maxLevel.levelInfo != null) ? maxLevel.levelInfo.levelIndex : 0;
			return levelIndex == nCurrent;
		}
	}

	// A level that teaches: it runs first-time steps.
	public bool isFTUE
	{
		get
		{
			PuzzleLevel pl = puzzleLevel;
			return pl != null && pl.m_FTUESteps != null && pl.m_FTUESteps.Count > 0;
		}
	}

	/// <summary>
	/// Turns this level into the chapter's next quest, the puzzle played at its viral gate.
	/// </summary>
	public void DoQuest()
	{
		if (!hasQuests)
		{
			return;
		}
		int nDone = zCurrentUser.instance.getInt(QUESTS_COMPLETED_KEY, 0, UserDataStore.LocalAndServer);
		questIndex = Mathf.Clamp(nDone, 0, puzzleLevelSet.m_Quests.Count - 1);
		isQuest = true;
		m_PuzzleLevel = null;
	}

	public string levelPath
	{
		get
		{
			if (isQuest)
			{
				return puzzleLevelSet.m_Quests[questIndex];
			}
			return puzzleLevelGame.CalcPuzzleLevelPath(levelIndex);
		}
	}

	public PuzzleLevel puzzleLevel
	{
		get
		{
			if (m_PuzzleLevel == null)
			{
				m_PuzzleLevel = Prefabber.Load<PuzzleLevel>(levelPath);
			}
			return m_PuzzleLevel;
		}
	}

	public PuzzleLevelSetRes loadPuzzleSetRes
	{
		get { return Prefabber.Load<PuzzleLevelSetRes>(puzzleLevelSet.m_LevelSetResources); }
	}

	// The score that passes the level: its first star.
	public int scoreGoal
	{
		get
		{
			PuzzleLevel pl = puzzleLevel;
			if (pl == null || pl.m_StarScores == null || pl.m_StarScores.Count == 0)
			{
				return 0;
			}
			return pl.m_StarScores[0];
		}
	}

	public PuzzleLevelGame.AggregateData aggregateData
	{
		get { return puzzleLevelGame.GetAggregateData(levelIndex); }
	}
}
