/*
 * Represents a map treasure whose level comes from the virtual GetRewardLevel and is cached
 * zero-based. Collection is stored in user data as a list of zero-based indexes under
 * "CollectedMapRewards". Collect appends this reward's index, saves, and raises
 * MapRewardCollectEvent with the 1-based level. The requirement checks and localized texts read
 * m_RewardInfo's additional requirements.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MapReward
{
	public MapRewardInfo	m_RewardInfo;

	/// <summary>
	/// Filled lazily by isCollected, SatisfiesRequirements and Collect; GetTitle and
	/// GetPreCollectDescription read it directly, so one of those must run first.
	/// </summary>
	private int? m_LevelIndex;

	public bool isUnlocked()
	{
		return true;
	}

	public bool isCollected()
	{
		if (m_LevelIndex == null)
			m_LevelIndex = GetRewardLevel() - 1;
	
		List<int> collectedRewards = zCurrentUser.instance.getListInt("CollectedMapRewards", UserDataStore.LocalAndServer);	
		if (collectedRewards == null)
			return false;
		
		int levelIndex = (int)m_LevelIndex;

		// A reward at index 3 also counts as collected when index 4 is in the list.
		if ( levelIndex == 3 && collectedRewards.Contains( 4 ) && !collectedRewards.Contains( 3 ) )
		{
			collectedRewards.Add( 3 );
		}
		bool isCollected = collectedRewards.Contains( levelIndex );

		return isCollected;
	}

	public virtual bool SatisfiesRequirements()
	{
		if (m_LevelIndex == null)
			m_LevelIndex = GetRewardLevel() - 1;

		List<MapRewardRequirement> reqs = m_RewardInfo.m_AdditionalRequirements;
		// Every listed requirement must pass; an empty list, or any other type, yields true.
		for (int i = 0; i < reqs.Count; i++)
		{
			switch (reqs[i].m_Requirement)
			{
				case MapRewardRequirement.RequirementType.StarCount:
				{
					// The chapter's star total is looked up from this reward's level index.
					int totalStars = Game.Get.GetChapterStarCount( (int)m_LevelIndex );

					if (totalStars < reqs[i].m_Parameter)
						return false;
				}
				break;
				case MapRewardRequirement.RequirementType.InviteFriends:
				{
					int invitedFriends = zCurrentUser.instance.getInt("InvitedFriendsCount", 0, UserDataStore.LocalAndServer);
					if (invitedFriends < reqs[i].m_Parameter)
						return false;
				}
				break;
			}
		}
        return true;
	}

	public virtual int GetRewardLevel()
	{
		return -1;
	}

	public string GetTitle()
	{
		string s = null;
		string nameChapter = null;

		LevelInfo li = LevelInfo.GetLevelInfo((int)m_LevelIndex);
		bool isStarRequirement = false;
		int nStars = -1;
		bool canCollect = isUnlocked();

		// Only the first requirement is read; nStars holds its parameter even when it is not a
		// star count.
		GetStarRequirement( out isStarRequirement, out nStars );

		if (li != null)
		{
			nameChapter = Localization.Get(li.puzzleLevelSet.m_ChapterName);
		}
		
		if ( canCollect )
		{
			s = UIGlobal.Localize( "#MapReward_PostCollect_Title" );
		}
		else if ( isStarRequirement && !string.IsNullOrEmpty(nameChapter) )
		{
			s = UIGlobal.Localize( "#MapReward_PreCollect_Title", nameChapter );
		}
		else
		{
			s = UIGlobal.Localize( "#treasureinfotitle" );
		}
		return s;
	}

	public void GetStarRequirement( out bool isStars, out int nStars )
	{
		isStars = false;
		nStars = 0;

		if ( m_RewardInfo.m_AdditionalRequirements.Count > 0 )
		{
			MapRewardRequirement.RequirementType type = m_RewardInfo.m_AdditionalRequirements[0].m_Requirement;
			nStars = m_RewardInfo.m_AdditionalRequirements[0].m_Parameter;
			isStars = ( type == MapRewardRequirement.RequirementType.StarCount );
		}
	}

	public string GetPreCollectDescription()
	{
		bool isStarRequirement 	= false;
		int nStars 				= -1;
		string nameChapter 		= null;
		string s 				= string.Empty;
		// 1-based for display, e.g. index 4 shows level 5.
		int? levelIndexPlayer1based = m_LevelIndex+1;
		
		GetStarRequirement( out isStarRequirement, out nStars );

		LevelInfo li = LevelInfo.GetLevelInfo( (int)m_LevelIndex );
		if ( li != null )
		{
			nameChapter = Localization.Get( li.puzzleLevelSet.m_ChapterName );
		}
		
		// 0. Completed at least this level
		if ( isUnlocked() )
		{
			s = UIGlobal.Localize( "#Map_Rewards_Completed_Level", levelIndexPlayer1based );

			// When a star requirement and a chapter name exist, the star text replaces the level
			// text.
			if ( isStarRequirement && !string.IsNullOrEmpty( nameChapter ) )
			{
				s = UIGlobal.Localize( "#MapReward_PreCollect_Desc_Unlocked", nStars, nameChapter );
			}
		}
		else
		{
			// 1. Complete level X
			s = UIGlobal.Localize( "#Map_Rewards_Complete_Level", levelIndexPlayer1based );

			if ( isStarRequirement && !string.IsNullOrEmpty( nameChapter ) )
			{
				s = UIGlobal.Localize( "#MapReward_PreCollect_Desc", nStars, nameChapter );
			}
		}

		return s;
	}
	
	public void Collect()
	{
		// Nothing happens if this reward is already collected or has no rewards.
		if (isCollected())
			return;
		
		int num_rewards = m_RewardInfo.m_Rewards.Count;
		if (num_rewards == 0)
			return;

		if (m_LevelIndex == null)
			m_LevelIndex = GetRewardLevel() - 1;

		// The first reward collected starts the list.
		List<int> collectedRewards = zCurrentUser.instance.getListInt("CollectedMapRewards", UserDataStore.LocalAndServer) ?? new List<int>();
		collectedRewards.Add((int)m_LevelIndex);
		zCurrentUser.instance.setListInt("CollectedMapRewards", collectedRewards, UserDataStore.LocalAndServer);
		zCurrentUser.instance.save(UserDataStore.LocalAndServer);
	
		// The event carries the 1-based level.
		ZEventSystem.Raise( new MapRewardCollectEvent( (int)m_LevelIndex+1 ) );
    }
}
