/*
 * Turns one event's progress into a nested Hashtable and back, and folds two copies of it
 * together. ToJSON writes every field and hands rewards, chapter sets and tiers to their own
 * ToJSON. FromJSON reads the same keys, replacing a list or the chapter dictionary only when its
 * key holds an array or table, so a save without that key keeps the data already here. Merge pairs
 * levels, rewards and tiers by index and chapter sets by key, and otherwise keeps maxima, unions
 * and ORed flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player has done in one game event: level stars and scores, collected rewards, the
/// collection's tiers and finished levels, cutscenes seen, premium content bought, how often the
/// event was played, lost and finished, and which of its popups were shown. It is saved as one
/// JSON table, keyed by eventID in the user's "GameEventSaveData" list.
/// </summary>
[Serializable]
public class GameEventProgress
{
	public string eventID;
	public GameEventData.EventType eventType = GameEventData.EventType.None;

	public List<LevelProgress> levels = new List<LevelProgress>();
	public List<RewardProgress> rewards = new List<RewardProgress>();

	/// <summary>
	/// In the code shown it only goes up, one step per CollectionActiveIndexMoveToNext call, and
	/// nothing here holds it under the tier count; Merge keeps the larger of two saves.
	/// </summary>
	public int collectionActiveIndex;
	/// <summary>
	/// Saved as a table under the same keys; Merge may put the other save's own objects in here
	/// rather than copies.
	/// </summary>
	public Dictionary<string, CollectionLevelProgress> collectionChapterSetProgressDict = new Dictionary<string, CollectionLevelProgress>();
	public List<CollectionTierProgress> collectionTierProgressList = new List<CollectionTierProgress>();

	public List<string> playedCutscenes = new List<string>();
	public List<string> purchasedContent = new List<string>();

	/// <summary>
	/// Merge ORs this, so once either save has it set, the merged save keeps it set.
	/// </summary>
	public bool needsReset;
	public int playedCount;
	public int failedCount;
	public int completedCount;

	public bool infoPopupSurfaced;
	public bool premiumPopupSurfaced;
	public bool finalizePopupSurfaced;

	public void CollectionActiveIndexMoveToNext()
	{
		collectionActiveIndex++;
	}

	/// <summary>
	/// Writes into the caller's table: these keys are overwritten and any other keys stay as they
	/// were.
	/// </summary>
	public void ToJSON(Hashtable table)
	{
		table["eventID"] = eventID;
		// Saved by name; FromJSON parses it back ignoring case, and a name it can't parse leaves
		// eventType unchanged.
		table["eventType"] = eventType.ToString();

		ArrayList oLevels = new ArrayList();
		foreach (LevelProgress oLevel in levels)
		{
			Hashtable oLevelTable = new Hashtable();
			oLevelTable["stars"] = oLevel.stars;
			oLevelTable["highScore"] = oLevel.highScore;
			// Left out when null, so FromJSON reads that level back with a null selectedLevel.
			if (oLevel.selectedLevel != null)
			{
				oLevelTable["selectedLevel"] = oLevel.selectedLevel;
			}
			oLevels.Add(oLevelTable);
		}
		table["levels"] = oLevels;

		ArrayList oRewards = new ArrayList();
		foreach (RewardProgress oReward in rewards)
		{
			Hashtable oRewardTable = new Hashtable();
			oReward.ToJSON(oRewardTable);
			oRewards.Add(oRewardTable);
		}
		table["rewards"] = oRewards;

		table["collectionActiveIndex"] = collectionActiveIndex;

		Hashtable oChapterSets = new Hashtable();
		foreach (KeyValuePair<string, CollectionLevelProgress> kvp in collectionChapterSetProgressDict)
		{
			Hashtable oChapterSetTable = new Hashtable();
			kvp.Value.ToJSON(oChapterSetTable);
			oChapterSets[kvp.Key] = oChapterSetTable;
		}
		table["collectionChapterSetProgress"] = oChapterSets;

		ArrayList oTiers = new ArrayList();
		foreach (CollectionTierProgress oTier in collectionTierProgressList)
		{
			Hashtable oTierTable = new Hashtable();
			oTier.ToJSON(oTierTable);
			oTiers.Add(oTierTable);
		}
		table["collectionTierProgress"] = oTiers;

		// New ArrayLists, so later changes to these lists don't reach a table that was already
		// written.
		table["playedCutscenes"] = new ArrayList(playedCutscenes);
		table["purchasedContent"] = new ArrayList(purchasedContent);

		table["needsReset"] = needsReset;
		table["playedCount"] = playedCount;
		table["failedCount"] = failedCount;
		table["completedCount"] = completedCount;

		table["infoPopupSurfaced"] = infoPopupSurfaced;
		table["premiumPopupSurfaced"] = premiumPopupSurfaced;
		table["finalizePopupSurfaced"] = finalizePopupSurfaced;
	}

	/// <summary>
	/// Replaces this progress with the table's; keys that are missing leave their value as it is.
	/// </summary>
	public void FromJSON(Hashtable table)
	{
		JSONHelper.TryGetString(table, "eventID", ref eventID);
		string sEventType = null;
		if (JSONHelper.TryGetString(table, "eventType", ref sEventType))
		{
			GameEventData.EventType eParsed;
			if (Enum.TryParse(sEventType, true, out eParsed))
			{
				eventType = eParsed;
			}
		}

		ArrayList oLevels = null;
		if (JSONHelper.TryGetArray(table, "levels", ref oLevels))
		{
			// Cleared only when the key holds an array; a save without "levels" keeps the current
			// list.
			levels.Clear();
			foreach (object oEntry in oLevels)
			{
				// An entry that isn't a table still adds a level with 0 stars and 0 score, so the
				// levels after it keep their indexes.
				Hashtable oLevelTable = oEntry as Hashtable ?? new Hashtable();
				int nStars = 0;
				int nHighScore = 0;
				string sSelectedLevel = null;
				JSONHelper.TryGetInt(oLevelTable, "stars", ref nStars);
				JSONHelper.TryGetInt(oLevelTable, "highScore", ref nHighScore);
				JSONHelper.TryGetString(oLevelTable, "selectedLevel", ref sSelectedLevel);
				LevelProgress oLevel = new LevelProgress();
				oLevel.stars = nStars;
				oLevel.highScore = nHighScore;
				oLevel.selectedLevel = sSelectedLevel;
				levels.Add(oLevel);
			}
		}

		ArrayList oRewards = null;
		if (JSONHelper.TryGetArray(table, "rewards", ref oRewards))
		{
			rewards.Clear();
			foreach (object oEntry in oRewards)
			{
				RewardProgress oReward = new RewardProgress();
				// As with levels, an entry that isn't a table becomes a default reward, which
				// keeps rewards aligned by position.
				oReward.FromJSON(oEntry as Hashtable ?? new Hashtable());
				rewards.Add(oReward);
			}
		}

		JSONHelper.TryGetInt(table, "collectionActiveIndex", ref collectionActiveIndex);

		Hashtable oChapterSets = null;
		if (JSONHelper.TryGetHashtable(table, "collectionChapterSetProgress", ref oChapterSets))
		{
			// Entries whose value isn't a table are dropped; the key is cast to string, as JSON
			// object keys are strings.
			collectionChapterSetProgressDict.Clear();
			foreach (DictionaryEntry oEntry in oChapterSets)
			{
				Hashtable oChapterSetTable = oEntry.Value as Hashtable;
				if (oChapterSetTable == null)
				{
					continue;
				}
				CollectionLevelProgress oChapterSet = new CollectionLevelProgress();
				oChapterSet.FromJSON(oChapterSetTable);
				collectionChapterSetProgressDict[(string)oEntry.Key] = oChapterSet;
			}
		}

		ArrayList oTiers = null;
		if (JSONHelper.TryGetArray(table, "collectionTierProgress", ref oTiers))
		{
			// The tier objects are kept and refilled, since the collection's tiers hold on to them.
			while (collectionTierProgressList.Count < oTiers.Count)
			{
				collectionTierProgressList.Add(new CollectionTierProgress());
			}
			// itemsCollected is zeroed before each read, so a saved tier without that key reads as
			// 0. Example: with 3 tiers held and 2 saved, tiers 0 and 1 are refilled and tier 2
			// keeps its other fields with itemsCollected 0. With 4 saved, one tier is added first.
			// The list never shrinks.
			for (int i = 0; i < collectionTierProgressList.Count; i++)
			{
				collectionTierProgressList[i].itemsCollected = 0;
				if (i < oTiers.Count)
				{
					collectionTierProgressList[i].FromJSON(oTiers[i] as Hashtable ?? new Hashtable());
				}
			}
		}

		// Each list is replaced only when its key holds an array, and entries that aren't strings
		// are skipped.
		ReadStrings(table, "playedCutscenes", playedCutscenes);
		ReadStrings(table, "purchasedContent", purchasedContent);

		JSONHelper.TryGetBool(table, "needsReset", ref needsReset);
		JSONHelper.TryGetInt(table, "playedCount", ref playedCount);
		JSONHelper.TryGetInt(table, "failedCount", ref failedCount);
		JSONHelper.TryGetInt(table, "completedCount", ref completedCount);

		JSONHelper.TryGetBool(table, "infoPopupSurfaced", ref infoPopupSurfaced);
		JSONHelper.TryGetBool(table, "premiumPopupSurfaced", ref premiumPopupSurfaced);
		JSONHelper.TryGetBool(table, "finalizePopupSurfaced", ref finalizePopupSurfaced);
	}

	/// <summary>
	/// Folds another save of the same event into this one without losing anything either side
	/// earned: the better stars and score per level, rewards collected on either side, the larger
	/// tier counts and further active tier, finished levels, cutscenes and purchases from both,
	/// and the higher counters.
	/// </summary>
	public void Merge(GameEventProgress other)
	{
		if (other == null)
		{
			return;
		}

		// Levels are paired by index. Example: 2 levels here and 3 in other gives two levels with
		// the higher stars and score, then other's third level object appended as is.
		for (int i = 0; i < other.levels.Count; i++)
		{
			LevelProgress oOther = other.levels[i];
			if (i >= levels.Count)
			{
				levels.Add(oOther);
				continue;
			}
			LevelProgress oLevel = levels[i];
			oLevel.stars = Mathf.Max(oLevel.stars, oOther.stars);
			oLevel.highScore = Mathf.Max(oLevel.highScore, oOther.highScore);
			// A level selected here is kept; other's selection fills it only when this one is null
			// or empty.
			if (string.IsNullOrEmpty(oLevel.selectedLevel))
			{
				oLevel.selectedLevel = oOther.selectedLevel;
			}
		}

		for (int i = 0; i < other.rewards.Count; i++)
		{
			if (i >= rewards.Count)
			{
				// A missing reward starts blank and takes other's data through
				// RewardProgress.Merge, so the result is whatever that merge makes from an empty
				// reward.
				rewards.Add(new RewardProgress());
			}
			rewards[i].Merge(other.rewards[i]);
		}

		collectionActiveIndex = Mathf.Max(collectionActiveIndex, other.collectionActiveIndex);

		foreach (KeyValuePair<string, CollectionLevelProgress> kvp in other.collectionChapterSetProgressDict)
		{
			CollectionLevelProgress oChapterSet;
			if (collectionChapterSetProgressDict.TryGetValue(kvp.Key, out oChapterSet))
			{
				oChapterSet.Merge(kvp.Value);
			}
			else
			{
				// Stored by reference, so this save and other share that chapter set object
				// afterwards.
				collectionChapterSetProgressDict[kvp.Key] = kvp.Value;
			}
		}

		for (int i = 0; i < other.collectionTierProgressList.Count; i++)
		{
			if (i >= collectionTierProgressList.Count)
			{
				// New tiers are added instead of the list being replaced, so tier objects already
				// held elsewhere stay the same instances.
				collectionTierProgressList.Add(new CollectionTierProgress());
			}
			collectionTierProgressList[i].Merge(other.collectionTierProgressList[i]);
		}

		// A union that keeps this list's order and appends other's new entries; a name repeated in
		// other is added once.
		AddMissing(playedCutscenes, other.playedCutscenes);
		AddMissing(purchasedContent, other.purchasedContent);

		needsReset = needsReset || other.needsReset;
		// The larger count is kept, not the sum, so merging the same save twice doesn't double
		// anything.
		playedCount = Mathf.Max(playedCount, other.playedCount);
		failedCount = Mathf.Max(failedCount, other.failedCount);
		completedCount = Mathf.Max(completedCount, other.completedCount);

		infoPopupSurfaced = infoPopupSurfaced || other.infoPopupSurfaced;
		premiumPopupSurfaced = premiumPopupSurfaced || other.premiumPopupSurfaced;
		finalizePopupSurfaced = finalizePopupSurfaced || other.finalizePopupSurfaced;
	}

	private static void ReadStrings(Hashtable table, string sKey, List<string> oList)
	{
		ArrayList oArray = null;
		if (JSONHelper.TryGetArray(table, sKey, ref oArray))
		{
			// The list is cleared only when the key holds an array, matching how FromJSON treats
			// its other lists.
			oList.Clear();
			foreach (object oEntry in oArray)
			{
				string sEntry = oEntry as string;
				if (sEntry != null)
				{
					oList.Add(sEntry);
				}
			}
		}
	}

	private static void AddMissing(List<string> oList, List<string> oOther)
	{
		foreach (string sEntry in oOther)
		{
			if (!oList.Contains(sEntry))
			{
				oList.Add(sEntry);
			}
		}
	}
}
