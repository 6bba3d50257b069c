using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's way through the level map and their lives. Level results are user data kept
/// locally and on the server ("LevelProgress", merged level by level on sync); lives are kept on the
/// device with LocalSaveData, one count and one refill timer per life type. A missing life comes
/// back each refill interval (the "LifeRefillMinutes" setting plus any life-time modifier) after the
/// previous one, until the lives are full.
/// </summary>
public class ProgressTracking
{
	public enum LifeType
	{
		LifeType_Standard,
		LifeType_StreakEvent,
	}

	public const string LEVEL_PROGRESS_KEY = "LevelProgress";

	public class Level
	{
		LevelInfo m_LevelInfo;

		public Level(int nLevelIndex, LevelProgress oProgress)
		{
			levelIndex = nLevelIndex;
			progress = oProgress;
		}

		public int levelIndex { get; private set; }
		public LevelProgress progress { get; private set; }

		public LevelInfo levelInfo
		{
			get
			{
				if (m_LevelInfo == null)
				{
					m_LevelInfo = LevelInfo.GetLevelInfo(levelIndex);
				}
				return m_LevelInfo;
			}
		}

		public bool mainPassed
		{
			get { return progress.stars > 0; }
		}

		/// <summary>
		/// The level's node on the map; gates take nodes of their own, so later levels sit further on.
		/// </summary>
		public int nodeIndex
		{
			get
			{
				Game oGame = Game.Get;
				if (oGame == null || oGame.puzzleLevelGame == null)
				{
					return levelIndex;
				}
				PuzzleLevelGame oLevels = oGame.puzzleLevelGame;
				for (int n = levelIndex; n <= levelIndex + oLevels.levelCount; ++n)
				{
					if (!oLevels.IsNodeViralGate(n) && oLevels.GetNodeLevelIndex(n) == levelIndex)
					{
						return n;
					}
				}
				return levelIndex;
			}
		}
	}

	public class Life
	{
		LifeType m_Type;

		public Life(LifeType eType)
		{
			m_Type = eType;
		}

		/// <summary>
		/// Minutes added to the refill interval; a live event lowers it while it runs.
		/// </summary>
		public int addLifeTimeModifier;

		public LifeType type
		{
			get { return m_Type; }
		}

		public int maxLives
		{
			get { return m_Type == LifeType.LifeType_Standard ? zFriendFlixUser.MaxLives : Config.getValue("StreakEventMaxLives", zFriendFlixUser.BaseLives); }
		}

		public TimeSpan refillInterval
		{
			get { return TimeSpan.FromMinutes(Mathf.Max(1, Config.getValue("LifeRefillMinutes", 30) + addLifeTimeModifier)); }
		}

		public int lives
		{
			get { return Refresh(); }
		}

		public bool unlimited
		{
			get { return LocalSaveData.getDate(UnlimitedKey, DateTime.MinValue) > UtcNow; }
		}

		public DateTime unlimitedEndUTC
		{
			get { return LocalSaveData.getDate(UnlimitedKey, DateTime.MinValue); }
		}

		public bool outOfLives
		{
			get { return !unlimited && lives <= 0; }
		}

		/// <summary>
		/// When the lives will be full again (now when they are).
		/// </summary>
		public DateTime DateTimeFullUTC
		{
			get
			{
				DateTime oRefresh;
				if (!hasTimerStarted(out oRefresh))
				{
					return UtcNow;
				}
				return oRefresh + TimeSpan.FromTicks(refillInterval.Ticks * (maxLives - lives - 1));
			}
		}

		public string GetLifeRefreshDateSaveKey()
		{
			return "LifeRefreshDate_" + m_Type;
		}

		string LivesKey
		{
			get { return "Lives_" + m_Type; }
		}

		string UnlimitedKey
		{
			get { return "UnlimitedLivesEnd_" + m_Type; }
		}

		/// <summary>
		/// True, with the time the next life comes back, while a life is missing.
		/// </summary>
		public bool hasTimerStarted(out DateTime oRefreshDate)
		{
			Refresh();
			oRefreshDate = LocalSaveData.getDate(GetLifeRefreshDateSaveKey(), DateTime.MinValue);
			return oRefreshDate != DateTime.MinValue;
		}

		public void LostLife(string sReason)
		{
			if (unlimited)
			{
				return;
			}
			int nLives = Refresh();
			if (nLives <= 0)
			{
				return;
			}
			if (!LocalSaveData.hasKey(GetLifeRefreshDateSaveKey()))
			{
				SetRefreshDate(UtcNow + refillInterval);
			}
			Store(nLives - 1);
			Debug.Log("Life lost (" + sReason + "): " + (nLives - 1) + " of " + maxLives + " left");
		}

		public void SetMaxed(string sReason)
		{
			LocalSaveData.deleteKey(GetLifeRefreshDateSaveKey());
			Store(maxLives);
			Debug.Log("Lives filled (" + sReason + "): " + maxLives);
		}

		/// <summary>
		/// Gifted lives; they fill up to the maximum and no further.
		/// </summary>
		public void AddLives(int nLives)
		{
			int nNew = Mathf.Min(maxLives, Refresh() + nLives);
			if (nNew >= maxLives)
			{
				LocalSaveData.deleteKey(GetLifeRefreshDateSaveKey());
			}
			Store(nNew);
		}

		/// <summary>
		/// Lives stop running out for this long, counted on from a period already running.
		/// </summary>
		public void AddUnlimitedTime(TimeSpan oDuration)
		{
			DateTime oStart = unlimited ? unlimitedEndUTC : UtcNow;
			LocalSaveData.setDate(UnlimitedKey, oStart + oDuration, FBUtil.GetDateFormat());
			LocalSaveData.save();
		}

		// Gives back every life whose time has come and returns the count.
		int Refresh()
		{
			int nMax = maxLives;
			int nLives = LocalSaveData.getInt(LivesKey, nMax);
			DateTime oRefresh = LocalSaveData.getDate(GetLifeRefreshDateSaveKey(), DateTime.MinValue);
			if (nLives >= nMax)
			{
				if (oRefresh != DateTime.MinValue)
				{
					LocalSaveData.deleteKey(GetLifeRefreshDateSaveKey());
					LocalSaveData.save();
				}
				return nLives;
			}
			if (oRefresh == DateTime.MinValue)
			{
				SetRefreshDate(UtcNow + refillInterval);
				return nLives;
			}
			int nBefore = nLives;
			DateTime oNow = UtcNow;
			while (nLives < nMax && oNow >= oRefresh)
			{
				nLives++;
				oRefresh += refillInterval;
			}
			if (nLives != nBefore)
			{
				if (nLives >= nMax)
				{
					LocalSaveData.deleteKey(GetLifeRefreshDateSaveKey());
				}
				else
				{
					SetRefreshDate(oRefresh);
				}
				Store(nLives);
			}
			return nLives;
		}

		void SetRefreshDate(DateTime oDate)
		{
			LocalSaveData.setDate(GetLifeRefreshDateSaveKey(), oDate, FBUtil.GetDateFormat());
			LocalSaveData.save();
		}

		void Store(int nLives)
		{
			LocalSaveData.setInt(LivesKey, nLives);
			LocalSaveData.save();
		}
	}

	List<LevelProgress> m_Levels = new List<LevelProgress>();
	Dictionary<LifeType, Life> m_Lives = new Dictionary<LifeType, Life>();

	public ProgressTracking()
	{
		currentLifeType = LifeType.LifeType_Standard;
		Load();
		ZEventSystem.AddListener<CParseMergeServerToLocalEvent>(OnMergeServerToLocal);
	}

	/// <summary>
	/// The clock lives run on: the network's time, or the device's while that is unknown.
	/// </summary>
	public static DateTime UtcNow
	{
		get { return NetworkTime.now ?? DateTime.UtcNow; }
	}

	public LifeType currentLifeType { get; set; }

	public Life life
	{
		get { return GetLife(currentLifeType); }
	}

	public Life GetLife(LifeType eType)
	{
		Life oLife;
		if (!m_Lives.TryGetValue(eType, out oLife))
		{
			oLife = new Life(eType);
			m_Lives[eType] = oLife;
		}
		return oLife;
	}

	public int levelCount
	{
		get
		{
			Game oGame = Game.Get;
			return oGame != null && oGame.puzzleLevelGame != null ? oGame.puzzleLevelGame.levelCount : int.MaxValue;
		}
	}

	/// <summary>
	/// The furthest level open to the player: the first one not yet passed, or the last level once
	/// all are.
	/// </summary>
	public Level maxLevel
	{
		get
		{
			int nIndex = 0;
			while (nIndex < m_Levels.Count && m_Levels[nIndex].stars > 0)
			{
				nIndex++;
			}
			nIndex = Mathf.Min(nIndex, levelCount - 1);
			return nIndex >= 0 ? GetLevel(nIndex) : null;
		}
	}

	public Level GetLevel(int nLevelIndex)
	{
		if (nLevelIndex < 0)
		{
			return null;
		}
		while (m_Levels.Count <= nLevelIndex)
		{
			m_Levels.Add(new LevelProgress());
		}
		return new Level(nLevelIndex, m_Levels[nLevelIndex]);
	}

	/// <summary>
	/// Records a finished round (0 stars for a failed one) and saves it locally and to the server.
	/// </summary>
	public void RecordResult(int nLevelIndex, int nStars, int nScore)
	{
		GetLevel(nLevelIndex).progress.Record(nStars, nScore);
		if (nStars > 0 && nLevelIndex > zFriendFlixUser.lastCompletedLevelIndex)
		{
			zFriendFlixUser.lastCompletedLevelIndex = nLevelIndex;
		}
		zCurrentUser.instance.setString(LEVEL_PROGRESS_KEY, ToJSON(m_Levels), UserDataStore.LocalAndServer);
		zCurrentUser.instance.save(UserDataStore.LocalAndServer);
	}

	public void Load()
	{
		m_Levels = FromJSON(zCurrentUser.instance.getString(LEVEL_PROGRESS_KEY, string.Empty, UserDataStore.LocalAndServer));
		int nLast = -1;
		for (int i = 0; i < m_Levels.Count; ++i)
		{
			if (m_Levels[i].stars > 0)
			{
				nLast = i;
			}
		}
		zFriendFlixUser.lastCompletedLevelIndex = nLast;
	}

	void OnMergeServerToLocal(CParseMergeServerToLocalEvent e)
	{
		Load();
	}

	/// <summary>
	/// Level by level, the better stars and the better score of the two copies.
	/// </summary>
	public static void MergeSaveData(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData)
	{
		if (!oLocalData.hasKey(LEVEL_PROGRESS_KEY) && !oServerData.hasKey(LEVEL_PROGRESS_KEY))
		{
			return;
		}
		List<LevelProgress> oLocal = FromJSON(oLocalData.getString(LEVEL_PROGRESS_KEY, string.Empty));
		List<LevelProgress> oServer = FromJSON(oServerData.getString(LEVEL_PROGRESS_KEY, string.Empty));
		for (int i = 0; i < oServer.Count; ++i)
		{
			if (i < oLocal.Count)
			{
				oLocal[i].Record(oServer[i].stars, oServer[i].highScore);
			}
			else
			{
				oLocal.Add(oServer[i]);
			}
		}
		oUserData.Add(LEVEL_PROGRESS_KEY, ToJSON(oLocal));
	}

	// [[stars, high score], ...] by level index.
	static string ToJSON(List<LevelProgress> oLevels)
	{
		ArrayList oArray = new ArrayList();
		foreach (LevelProgress oLevel in oLevels)
		{
			oArray.Add(new ArrayList { oLevel.stars, oLevel.highScore });
		}
		return ZMiniJSON.Encode(oArray, false);
	}

	static List<LevelProgress> FromJSON(string sJSON)
	{
		List<LevelProgress> oLevels = new List<LevelProgress>();
		ArrayList oArray = string.IsNullOrEmpty(sJSON) ? null : ZMiniJSON.Decode(sJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		if (oArray != null)
		{
			foreach (object o in oArray)
			{
				ArrayList oPair = o as ArrayList;
				LevelProgress oLevel = new LevelProgress();
				if (oPair != null && oPair.Count >= 2)
				{
					oLevel.stars = zUser.getInt(oPair[0]);
					oLevel.highScore = zUser.getInt(oPair[1]);
				}
				oLevels.Add(oLevel);
			}
		}
		return oLevels;
	}
}
