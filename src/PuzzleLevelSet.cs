/*
 * Describes one chapter of puzzle levels, with its resources, puzzle and quest lists, rewards,
 * sharing data and lapsed-player notification. The copy constructor gives the copy its own lists
 * and notification object, and the computed properties derive node and quest counts from those
 * lists and ViralGateDisabled.
 */
using System;
using System.Collections.Generic;
using ShareCookStory;
using UnityEngine;

[Serializable]
public class PuzzleLevelSet
{
    public string m_LevelSetResources;
    public string m_ChapterName;
    public string m_FacebookOpenGraphObjectID;
    public string m_MapResource;
    public List<string> m_Puzzles;
    public List<string> m_Quests;
    public StoryShareInfo m_StoryShareInfo;
    public string m_PostGameShareBackground;
    public List<int> m_Rewards;
    public LapsedNotification m_ChapterLapsedNotification;

    /// <summary>
    /// Every list and object field of pls must be non-null, since the lists are rebuilt from them
    /// and the notification fields are read through it.
    /// </summary>
    public PuzzleLevelSet(PuzzleLevelSet pls)
    {
        // copy the crap
        m_LevelSetResources = pls.m_LevelSetResources;
        m_ChapterName = pls.m_ChapterName;
        m_FacebookOpenGraphObjectID = pls.m_FacebookOpenGraphObjectID;
        m_MapResource = pls.m_MapResource;
        m_StoryShareInfo = new StoryShareInfo(pls.m_StoryShareInfo);
        m_PostGameShareBackground = pls.m_PostGameShareBackground;
        m_Puzzles = new List<string>(pls.m_Puzzles);
        m_Quests = new List<string>(pls.m_Quests);
        m_Rewards = new List<int>(pls.m_Rewards);
        m_ChapterLapsedNotification = new LapsedNotification();
        m_ChapterLapsedNotification.m_LevelsToNotify = pls.m_ChapterLapsedNotification.m_LevelsToNotify;
        m_ChapterLapsedNotification.m_NotificationText = pls.m_ChapterLapsedNotification.m_NotificationText;
    }

    public int m_PuzzleCount { get { return m_Puzzles.Count; } }
    /// <summary>
    /// The gate lock adds one node, so 10 puzzles with quests and the gate enabled give 11.
    /// </summary>
    public int nodeCount { get { return m_PuzzleCount + (hasViralGateLock ? 1 : 0); } }
    public bool hasViralGateLock { get { return !ViralGateDisabled && m_Quests.Count > 0; } }
    /// <summary>
    /// Fixed at 3 whenever the gate lock exists, whatever the length of m_Quests.
    /// </summary>
    public int questCount { get { return hasViralGateLock ? 3 : 0; } }
    public bool ViralGateDisabled { get; set; }

    [Serializable]
    public class LapsedNotification
    {
        public string m_LevelsToNotify;
        public string m_NotificationText;
    }
}
