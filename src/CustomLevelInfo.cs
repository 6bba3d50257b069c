/*
 * Holds one level's settings within a progression. FromJSON reads them from a JSON hashtable: it
 * reads the path, resolves a pool_ path or an override through the progression, and parses the
 * required and excluded level strings into integer lists. The thresholds in starScores then turn a
 * raw score into a fractional star rating, or a star level back into its threshold score.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class CustomLevelInfo
{
    public string levelPath;

    public string requiredLevels;
    public string excludedLevels;
    public bool requireAny = false;

	public bool hardLevel = false;

	[HideInInspector]
	public int levelPathIndex;

	public int levelIndex { set; get; }
	public int levelIndexDisplay { set; get; }
	public string displayName { set; get; }
	public string objective { set; get; }
	public string forcehint { set; get; }
	public PuzzleLevel.CollectibleRequirement.CTypes type { set; get; }
	public bool hard { set; get; }
	public bool explosive { set; get; }
	public int customerCount { set; get; }
	public int timeLimit { set; get; }
	public List<int> starScores { set; get; }
	public List<int> requiredLevelList { set; get; }
	public List<int> excludedLevelList { set; get; }
	public bool levelFromPool { set; get; }

	public void FromJSON(Hashtable table, CustomLevelProgression progression, string pathoverride = "")
    {
        JSONHelper.TryGetString(table, "levelPath", ref levelPath);
		// Runs right after levelPath is read, so a pool reference or override is resolved before
		// anything else uses the path.
		CheckPool(progression, pathoverride);

        JSONHelper.TryGetBool(table, "requireAny", ref requireAny);
		JSONHelper.TryGetBool(table, "hardLevel", ref hardLevel);

        string requiredLevelsStr = null;
        // The string and its list are only rebuilt when the key is present; otherwise earlier
        // values stay as they were.
        if (JSONHelper.TryGetString(table, "requiredLevels", ref requiredLevelsStr))
        {
            requiredLevels = requiredLevelsStr;
            requiredLevelList = new List<int>();
            CustomLevelProgression.BuildLevels(requiredLevelsStr, requiredLevelList);
        }
        string excludedLevelsStr = null;
        if (JSONHelper.TryGetString(table, "excludedLevels", ref excludedLevelsStr))
        {
            excludedLevels = excludedLevelsStr;
            excludedLevelList = new List<int>();
            CustomLevelProgression.BuildLevels(excludedLevels, excludedLevelList);
        }
    }
	
	public void CheckPool ( CustomLevelProgression progression, string pathoverride = "" )
	{
		// A non-empty override wins outright and skips the pool lookup.
		if ( !string.IsNullOrEmpty( pathoverride ))
		{
			levelPath = pathoverride;
			return;
		}
		
		// a path starting with pool_ names a pool to pick the level from
		if ( levelPath.StartsWith ("pool_") )
		{
			
			// Strips the five-character prefix, so pool_easy asks the progression for a level from
			// pool easy.
			levelPath = progression.GetLevelFromPool( levelPath.Substring(5) );
			levelFromPool = true;
		}
	}
	
	/// <summary>
	/// Walks starScores until the score no longer exceeds a threshold, then adds the fraction
	/// between the previous threshold (or 0) and that one. With thresholds 100, 200, 300, a score
	/// of 150 gives 1 + 0.5 = 1.5, 50 gives 0.5 and 100 gives 1.0. A score of 350 passes all three
	/// thresholds and returns just over 3. A null list yields 0.
	/// </summary>
	public float CalcStarLevel(int nScore)
	{
		int nLevel = 0;
		if (starScores == null)
			return 0;
		while (nScore > starScores[nLevel])
		{
			nLevel++;

			if (nLevel >= starScores.Count)
				return 3.00001f;
		}
		
		float flLower = (nLevel > 0 ? starScores[nLevel - 1] : 0);
		float flUpper = starScores[nLevel];
		float flPointInBetween = nScore;

		return nLevel + Mathf.InverseLerp(flLower, flUpper, flPointInBetween);
	}
	
	/// <summary>
	/// Star level N looks up entry N - 1 of starScores, the threshold that CalcStarLevel passes to
	/// reach N stars.
	/// </summary>
	public int GetLowestScoreForStarLevel(int nStarLevel)
	{
		return AIUtils.Clamp(starScores, nStarLevel - 1);
	}
}
