using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main map's rewards: chests at levels and at the ends of chapters (the MapReward family),
/// loaded from the "MapRewards" asset.
/// </summary>
public class MapRewards : ScriptableObject
{
	private const string RESOURCE = "MapRewards";

	private static MapRewards ms_Instance;

	public List<LevelMapReward> m_LevelRewards = new List<LevelMapReward>();
	public List<EndChapterReward> m_EndChapterRewards = new List<EndChapterReward>();

	public static MapRewards instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = Resources.Load<MapRewards>(RESOURCE);
				if (ms_Instance == null)
				{
					ms_Instance = CreateInstance<MapRewards>();
				}
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// Collects each reward whose requirements are now met (its level, the stars of its chapter)
	/// and that is not collected yet: its gifts go to the gift queue, which the UI shows.
	/// </summary>
	public void CollectReached()
	{
		List<MapReward> oRewards = new List<MapReward>(m_LevelRewards);
		oRewards.AddRange(m_EndChapterRewards);
		foreach (MapReward reward in oRewards)
		{
			if (reward.isCollected() || !reward.isUnlocked() || !reward.SatisfiesRequirements())
			{
				continue;
			}
			foreach (MapRewardGift gift in reward.m_RewardInfo.m_Rewards)
			{
				zFriendFlixUser.acceptGift(gift.m_Gift, gift.m_Quantity, true, "MapReward");
			}
			reward.Collect();
		}
	}

	/// <summary>
	/// The furthest chapter whose end reward is still to be collected and is at most
	/// nStarsRemainingThreshold stars away (more than none). Main-map rewards belong to no streak
	/// event, so nStreakEvent is always 0.
	/// </summary>
	public bool FindLatestUncompletedEndChapterReward(int nStarsRemainingThreshold, out int nChapter, out int nRemaining, out int nStreakEvent)
	{
		nChapter = -1;
		nRemaining = 0;
		nStreakEvent = 0;
		foreach (EndChapterReward reward in m_EndChapterRewards)
		{
			if (reward.m_Chapter <= nChapter || reward.isCollected())
			{
				continue;
			}
			bool bIsStars;
			int nStars;
			reward.GetStarRequirement(out bIsStars, out nStars);
			if (!bIsStars)
			{
				continue;
			}
			int nLeft = nStars - Game.Get.GetChapterStarCount(Game.Get.GetChapterFirstLevelIndex(reward.m_Chapter));
			if (nLeft > 0 && nLeft <= nStarsRemainingThreshold)
			{
				nChapter = reward.m_Chapter;
				nRemaining = nLeft;
			}
		}
		return nChapter >= 0;
	}
}
