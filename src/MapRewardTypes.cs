using System;
using UnityEngine;

/// <summary>
/// Structure representing a single gift that is contained as part of a map reward
/// </summary>
[Serializable]
public class MapRewardGift
{
    public MapRewardGift( zFriendFlixUser.GiftTypes giftType, int nQuantity )
    {
        m_Gift = giftType;
        m_Quantity = nQuantity;
    }
    public zFriendFlixUser.GiftTypes m_Gift;
    public int m_Quantity;
}

/// <summary>
/// Rewards that have a direct dependency on the level reached
/// </summary>
[Serializable]
public class LevelMapReward : MapReward
{
    public int m_Level;
    public bool m_RequiresLevelComplete; // This reward requires the user to have completed a previous level
    
    public override int GetRewardLevel()
    {
        return m_Level;
    }

    public override bool SatisfiesRequirements()
    {
        // The save game counts levels one lower, so level 5 checks a last completed index of at
        // least 4.
        int completeLevel = m_Level - 1; // We use a different level index than what is stored in the save game
        // Without the completion flag the level condition always passes and only the base
        // requirements apply.
        bool isSatisfied = !m_RequiresLevelComplete || completeLevel <= zFriendFlixUser.lastCompletedLevelIndex;
        return base.SatisfiesRequirements() && isSatisfied;
    }
}

[Serializable]
public class EndChapterReward : MapReward
{        
    public int m_Chapter;
    private int? m_FirstChapterLevel;

    public override int GetRewardLevel()
    {      
        // The first level of the chapter is looked up once and cached for later calls.
        if( m_FirstChapterLevel == null )
        {
            // We use the level at which the completed chapter starts, rather than at which the next one begins
            m_FirstChapterLevel = Game.Get.GetChapterFirstLevelIndex( m_Chapter );
        }

        return m_FirstChapterLevel.Value;
        }

    public override bool SatisfiesRequirements()
    {
        bool isSatisfied = base.SatisfiesRequirements();

        return isSatisfied;
    }
}
