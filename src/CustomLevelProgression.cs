/*
 * Holds a game event's list of custom puzzle levels and the player's progress through them, and
 * defines the reward records that use the same level numbers. On Awake it pads the event's
 * progress list to the level count, builds the pool table and fills each level's data from its
 * loaded PuzzleLevel. FromJSON can later grow or replace levels and pools from server data and
 * then refreshes the same per-level data. Levels drawn from pools have their chosen path written
 * into the progress entry, and the chosen paths are saved to user storage so the next load can
 * avoid them. CustomReward parses its 1-based level lists with the same helper as the levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomLevelProgression : MonoBehaviour
{
    /// <summary>
    /// A named pool of level paths that Unity can serialize; BuildLevelPools turns each one into an
    /// entry of levelPoolsTable keyed by m_Pool.
    /// </summary>
    [System.Serializable]
    public class LevelPool
    {
        public string m_Pool;
        public List<string> m_LevelPaths;
    }

    public string defaultBackground;
    public string shareBackground;
    public bool resetProgressOnLoss;

    public List<CustomLevelInfo> levelList;

    /// <summary>
    /// Maps pool name to an ArrayList of level paths; GetLevelFromPool reads from it, and FromJSON
    /// may replace it entirely.
    /// </summary>
    public Hashtable levelPoolsTable;
    public List<LevelPool> levelPools;

    /// <summary>
    /// Paths picked from pools since this component was created; FromJSON saves them under the
    /// tracking key once it has loaded the levels.
    /// </summary>
    private ArrayList selectedPoolLevels;
    /// <summary>
    /// Paths saved by an earlier run, loaded in FromJSON; null until then, so picks made before it
    /// only avoid repeats within this run.
    /// </summary>
    private ArrayList previouslySelectedPoolLevels;

    /// <summary>
    /// The order matters: progress must be padded before BuildLevelPools indexes it, and pool
    /// selection must settle levelPath before BuildLevelInfo loads each puzzle.
    /// </summary>
    void Awake()
    {
        BuildLevelProgress();

        BuildLevelPools();
        BuildLevelInfo();
    }

    static public PuzzleLevel LoadPuzzle(CustomLevelInfo levelInfo)
    {
        return LoadPuzzle(levelInfo.levelPath);
    }

    static public PuzzleLevel LoadPuzzle(string sLevelPath)
    {
        PuzzleLevel level = Prefabber.Load<PuzzleLevel>(sLevelPath);
        return level;
    }

    /// <summary>
    /// Pool names must be unique, because Hashtable.Add throws on a duplicate key.
    /// </summary>
    void BuildLevelPools()
    {
        this.levelPoolsTable = new Hashtable();

        foreach (LevelPool pool in this.levelPools)
        {
            this.levelPoolsTable.Add(pool.m_Pool, new ArrayList(pool.m_LevelPaths));
        }

        for (var i = 0; i < this.levelList.Count; i++)
        {
            // The path stored in progress is passed back to CheckPool; when the level comes from a
            // pool, the resulting path is written to progress so later loads get the same level.
            var selectedLevel = GameEventManager.get.availableEvent.m_Progress.levels[i].selectedLevel;
            this.levelList[i].CheckPool(this, selectedLevel);
            if (this.levelList[i].levelFromPool)
            {
                GameEventManager.get.availableEvent.m_Progress.levels[i].selectedLevel = this.levelList[i].levelPath;
            }
        }
    }

    /// <summary>
    /// Assigns each level its 0-based index and 1-based display number, turns its required and
    /// excluded strings into index lists and copies gameplay data from the loaded puzzle.
    /// </summary>
    void BuildLevelInfo()
    {
        for (int li = 0; li < this.levelList.Count; li++)
        {
            CustomLevelInfo levelInfo = this.levelList[li];
            levelInfo.levelIndex = li;
            levelInfo.levelIndexDisplay = li + 1;

            levelInfo.requiredLevelList = new List<int>();
            BuildLevels(levelInfo.requiredLevels, levelInfo.requiredLevelList);

            levelInfo.excludedLevelList = new List<int>();
            BuildLevels(levelInfo.excludedLevels, levelInfo.excludedLevelList);

            PuzzleLevel levelLoaded = LoadPuzzle(levelInfo.levelPath);
            // One puzzle that fails to load empties the whole level list, not just that entry, and
            // stops the loop.
            if (levelLoaded == null)
            {
                this.levelList.Clear();
                break;
            }
            levelInfo.type = levelLoaded.m_CollectibleInfo.m_Type;
            levelInfo.customerCount = levelLoaded.m_CollectibleInfo.combinedCustomers;
            levelInfo.displayName = levelLoaded.m_DisplayName;
            levelInfo.objective = levelLoaded.m_Objective;
            levelInfo.timeLimit = levelLoaded.m_TimeLimit;
            levelInfo.starScores = new List<int>(levelLoaded.m_StarScores);
            levelInfo.hard = levelLoaded.m_Hard;
            levelInfo.explosive = levelLoaded.m_Explosive;
        }
    }

    /// <summary>
    /// Pads the event's progress list with blank entries until it is at least as long as levelList;
    /// it never removes entries.
    /// </summary>
    void BuildLevelProgress()
    {
        List<LevelProgress> listProgress = GameEventManager.get.availableEvent.m_Progress.levels;
        List<CustomLevelInfo> listLevelInfo = this.levelList;

        for (int i = listProgress.Count; i < listLevelInfo.Count; i++)
        {
            listProgress.Add(new LevelProgress());
        }
    }

    public bool CalcIsUnlocked(int nLevel, List<LevelProgress> progressList)
    {
        return (true);
    }

    /// <summary>
    /// Finds the starred level nearest to the goal by walking required levels back from nGoalIndex.
    /// Example: goal 5 requires levels 3 and 4, and only level 3 has stars; called with nDepth 0
    /// this sets nCurrLevel 3, nNextLevel 5, nDepth 1. It returns false when no chain of
    /// requirements reaches a starred level.
    /// </summary>
    public bool CalcCurrLevel(int nGoalIndex, List<LevelProgress> progressList, ref int nCurrLevel, ref int nNextLevel, ref int nDepth)
    {
        if (nGoalIndex == -1) return (false);

        // A starred goal ends the search; nNextLevel and nDepth keep the values the caller passed
        // in.
        if (progressList[nGoalIndex].stars > 0)
        {
            nCurrLevel = nGoalIndex;
            return (true);
        }

        CustomLevelInfo info = this.levelList[nGoalIndex];

        int bestLevel = -1;
        int bestNextLevel = -1;
        int bestDepth = -1;
        foreach (int nRequiredLevel in info.requiredLevelList)
        {
            int parentLevel = -1;
            // Each branch starts with the goal as its next level, so a required level that has
            // stars reports the goal as the level to play after it.
            int parentNextLevel = nGoalIndex;
            int parentDepth = nDepth + 1;
            bool isValid = CalcCurrLevel(nRequiredLevel, progressList, ref parentLevel, ref parentNextLevel, ref parentDepth);
            if (isValid)
            {
                // The shortest chain wins; on equal depth the first required level in the list is
                // kept.
                if ((bestDepth < 0) || (parentDepth < bestDepth))
                {
                    bestDepth = parentDepth;
                    bestLevel = parentLevel;
                    bestNextLevel = parentNextLevel;
                }
            }
        }
        if (bestDepth >= 0)
        {
            nDepth = bestDepth;
            nCurrLevel = bestLevel;
            nNextLevel = bestNextLevel;
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Parses a comma-separated list of 1-based level numbers into 0-based indexes and appends
    /// them, for example "1,3" gives 0 and 2. A null string adds nothing, and entries that
    /// int.TryParse rejects are skipped.
    /// </summary>
    public static void BuildLevels(string sRequiredLevels, List<int> requiredLevelList)
    {
        string[] listRequiredLevels = (sRequiredLevels ?? string.Empty).Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string sRequiredLevel in listRequiredLevels)
        {
	        int nLevel = -1;
	        if (int.TryParse(sRequiredLevel, out nLevel))
	        {
		        nLevel--; // NOTE: We store the indexes from 0, but display them from 1.
                requiredLevelList.Add(nLevel);
	        }
        }
    }

    /// <summary>
    /// Levels in levelList are addressed by a 1-based levelIndex, and the list grows with blank
    /// levels to reach it; entries that are not tables or have an index below 1 are ignored.
    /// </summary>
    public void FromJSON(Hashtable progressionTable)
    {
        var prevSelected = zCurrentUser.instance.getString("GameEventLevelPoolTracking", string.Empty, UserDataStore.LocalAndServer);
        this.previouslySelectedPoolLevels = ZMiniJSON.Decode(prevSelected, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;

        JSONHelper.TryGetString(progressionTable, "defaultBackground", ref defaultBackground);
        // When both keys are present, shareBackground is read second and takes effect.
        JSONHelper.TryGetString(progressionTable, "shareBackgrround", ref shareBackground);
        JSONHelper.TryGetString(progressionTable, "shareBackground", ref shareBackground);
        JSONHelper.TryGetBool(progressionTable, "resetProgressOnLoss", ref resetProgressOnLoss);

        // Replaces the whole pool table when the key is present; otherwise the table built in
        // Awake stays.
        JSONHelper.TryGetHashtable(progressionTable, "levelPools", ref this.levelPoolsTable);

        ArrayList arrayLevelList = null;
        JSONHelper.TryGetArray(progressionTable, "levelList", ref arrayLevelList);
        if (arrayLevelList == null)
        {
            return;
        }

        for (int i = 0; i < arrayLevelList.Count; i++)
        {
            Hashtable tableLevelInfo = arrayLevelList[i] as Hashtable;
            if (tableLevelInfo == null)
                continue;
            int nLevelIndex = -1;
            JSONHelper.TryGetInt(tableLevelInfo, "levelIndex", ref nLevelIndex);
            if (nLevelIndex < 1)
                continue;
            --nLevelIndex;
            while (this.levelList.Count <= nLevelIndex)
            {
                this.levelList.Add(new CustomLevelInfo());
            }
            // Growing levelList may leave the progress list shorter, so it is padded before the
            // index below is read.
            BuildLevelProgress();
            var selectedLevel = GameEventManager.get.availableEvent.m_Progress.levels[nLevelIndex].selectedLevel;
            this.levelList[nLevelIndex].FromJSON(tableLevelInfo, this, selectedLevel);
            if (this.levelList[nLevelIndex].levelFromPool)
            {
                GameEventManager.get.availableEvent.m_Progress.levels[nLevelIndex].selectedLevel = this.levelList[nLevelIndex].levelPath;
            }
        }

        // Runs again so levels added or changed here get their indexes, lists and puzzle data.
        BuildLevelInfo();

        if (this.selectedPoolLevels != null)
        {
            // The stored value is overwritten with only this load's picks, so the next load avoids
            // these and not older ones.
            zCurrentUser.instance.setString("GameEventLevelPoolTracking", ZMiniJSON.Encode(this.selectedPoolLevels, false), UserDataStore.LocalAndServer);
        }
    }

    /// <summary>
    /// Shuffles the pool and returns the first path not yet picked in this run and not saved by the
    /// last one; when every path is used it falls back to the first shuffled entry. The pool is
    /// expected to exist and be non-empty, because the first shuffled entry is read without a
    /// check. Each result is recorded, even a repeat.
    /// </summary>
    public string GetLevelFromPool(string pool)
    {
        if (this.selectedPoolLevels == null)
        {
            this.selectedPoolLevels = new ArrayList();
        }

        ArrayList level = null;
        JSONHelper.TryGetArray(this.levelPoolsTable, pool, ref level);

        IList<object> shuffled = AIUtils.Shuffle<object>(ArrayListExtensions.ToList<object>(level));

        var selectedLevel = shuffled[0] as string;
        foreach (object it in shuffled)
        {
            if (!this.selectedPoolLevels.Contains(it))
            {
                if (this.previouslySelectedPoolLevels == null || !this.previouslySelectedPoolLevels.Contains(it))
                {
                    selectedLevel = it as string;
                    break;
                }
            }
        }

        this.selectedPoolLevels.Add(selectedLevel);

        return selectedLevel;
    }
}

/// <summary>
/// A reward entry whose level conditions use the same 1-based numbering as CustomLevelProgression.
/// </summary>
[System.Serializable]
public class CustomReward
{
	public string rewardID;

	[Header("Gifts")]
	public List<CustomGift> gifts;

	[Header("Requirements")]
	public string requiredLevels;

	[Header("Exclusions")]
	public string excludedLevels;

	[Header("Display")]
	public string displayPrefabOverride;

	/// <summary>
	/// Holds 0-based indexes; FromJSON fills these lists only when the matching key is present.
	/// </summary>
	public List<int> requiredLevelList { get; set; }
	public List<int> excludedLevelList { get; set; }

	/// <summary>
	/// Fields whose keys are missing keep their values. A present gifts array replaces the whole
	/// gift list, and each element is read as a table.
	/// </summary>
	public void FromJSON(Hashtable table)
	{
		JSONHelper.TryGetString(table, "rewardID", ref rewardID);
		
		ArrayList arrayGifts = null;
		JSONHelper.TryGetArray(table, "gifts", ref arrayGifts);
		if (arrayGifts != null)
		{
			if (gifts == null)
				gifts = new List<CustomGift>();
			gifts.Clear();
			for (int i = 0; i < arrayGifts.Count; i++)
			{
				Hashtable tableGift = arrayGifts[i] as Hashtable;
				CustomGift gift = new CustomGift();
				gift.FromJSON(tableGift);
				gifts.Add(gift);
			}			
		}

		string sRequiredLevels = null;
		if (JSONHelper.TryGetString(table, "requiredLevels", ref sRequiredLevels))
		{
		    requiredLevels = sRequiredLevels;
            this.requiredLevelList = new List<int>();
		    CustomLevelProgression.BuildLevels(sRequiredLevels, this.requiredLevelList);
		}
		
		string sExcludedLevels = null;
		if (JSONHelper.TryGetString(table, "excludedLevels", ref sExcludedLevels))
		{
		    excludedLevels = sExcludedLevels;
            this.excludedLevelList = new List<int>();
		    CustomLevelProgression.BuildLevels(sExcludedLevels, this.excludedLevelList);
		}

		JSONHelper.TryGetString(table, "displayPrefabOverride", ref displayPrefabOverride);		
	}
	
	/// <summary>
	/// Writes the raw 1-based level strings, not the parsed index lists, so FromJSON can read the
	/// result back.
	/// </summary>
	public void ToJSON(Hashtable table)
	{
		table["rewardID"] = rewardID;
		table["requiredLevels"] = requiredLevels;
		table["excludedLevels"] = excludedLevels;
		
		var arrayGifts = new ArrayList();
		foreach (CustomGift gift in gifts)
		{
			Hashtable tableGift = new Hashtable();
			gift.ToJSON(tableGift);
			arrayGifts.Add(tableGift);
		}
		table["gifts"] = arrayGifts;

        table["displayPrefabOverride"] = displayPrefabOverride;
	}
}
