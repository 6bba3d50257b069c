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

	// The rewards whose gifts wait in this UIGlobal's gift queue.
	private HashSet<MapReward> m_Queued = new HashSet<MapReward>();
	private UIGlobal m_QueuedFor;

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
	/// Offers each reward whose requirements are now met (its level, the stars of its chapter)
	/// and that is not collected yet: its gifts go to the gift queue, which the UI shows, and the
	/// reward is collected when its last gift is accepted, so a session ending before that offers
	/// it again.
	/// </summary>
	public void CollectReached()
	{
		if (m_QueuedFor != UIGlobal.instance)
		{
			m_Queued.Clear();
			m_QueuedFor = UIGlobal.instance;
		}
		List<MapReward> oRewards = new List<MapReward>(m_LevelRewards);
		oRewards.AddRange(m_EndChapterRewards);
		foreach (MapReward reward in oRewards)
		{
			if (reward.isCollected() || m_Queued.Contains(reward) || !reward.isUnlocked() || !reward.SatisfiesRequirements())
			{
				continue;
			}
			m_Queued.Add(reward);
			List<MapRewardGift> gifts = reward.m_RewardInfo.m_Rewards;
			for (int i = 0; i < gifts.Count; i++)
			{
				GiftParameters gift = new GiftParameters(gifts[i].m_Gift, gifts[i].m_Quantity, "#Gift_Received_Title", "MapReward");
				if (i == gifts.Count - 1)
				{
					MapReward collected = reward;
					gift.m_OnAccepted = () =>
					{
						collected.Collect();
						m_Queued.Remove(collected);
					};
				}
				UIGlobal.instance.EnqueueGift(gift);
			}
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
