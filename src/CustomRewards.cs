/*
 * Manages a list of rewards set in the Inspector. Awake indexes them by rewardID and parses their
 * required and excluded level strings. Awake also pads the current event's reward progress so each
 * reward has a progress entry at the same index. CollectReward relies on that entry when it grants
 * a reward's gifts and marks the reward collected. FromJSON updates the list by ID and ToJSON
 * writes it out.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CustomRewards : MonoBehaviour
{
    public List<CustomReward> rewardList;
    public Dictionary<string, int> m_rewardIDToRewardIndex;

    void Awake()
    {
        BuildRewardInfo();
        BuildRewardProgress();
    }
    private void BuildRewardInfo()
    {
        m_rewardIDToRewardIndex = new Dictionary<string, int>();
        for (int i = 0; i < rewardList.Count; i++)
        {
            CustomReward r = rewardList[i];
            string key = r.rewardID;
            // Add throws on a duplicate rewardID, so IDs must be unique.
            m_rewardIDToRewardIndex.Add(key, i);
            r.requiredLevelList = new List<int>();
            CustomLevelProgression.BuildLevels(r.requiredLevels, r.requiredLevelList);
            r.excludedLevelList = new List<int>();
            CustomLevelProgression.BuildLevels(r.excludedLevels, r.excludedLevelList);
        }
    }
    void AssertValidIndex(int nRewardIndex)
    {
    }

    void BuildRewardProgress()
    {
        // Prefers the available event and falls back to the announceable one; if there is neither,
        // no progress is created.
        GameEvent ev = GameEventManager.get.availableEvent;
        if (ev == null)
            ev = GameEventManager.get.announceableEvent;

        if (ev != null)
        {
            var rewardProgress = ev.m_Progress.rewards;
            var settingsRewards = rewardList;
            // Only appends. With 2 progress entries and 5 rewards, 3 new entries are added; a
            // longer progress list is left as it is.
            for (int i = rewardProgress.Count; i < settingsRewards.Count; i++)
                rewardProgress.Add(new RewardProgress());
        }
    }

    public void CollectReward(int nRewardIndex, List<RewardProgress> rewardProgressList, bool bCollectGifts = true)
    {
        AssertValidIndex(nRewardIndex);

        CustomReward reward = rewardList[nRewardIndex];
        // With bCollectGifts false, the reward is only marked collected and no gifts are handed
        // out.
        if (bCollectGifts)
        {
            foreach (CustomGift gift in reward.gifts)
            {
                zFriendFlixUser.acceptGift(gift.gift, gift.quantity, true, "CustomReward");
            }
        }

        // rewardProgressList must be indexed in step with rewardList.
        rewardProgressList[nRewardIndex].collected = true;
    }

    public int GetRewardIndex(string sRewardID)
    {
        int index = -1;
        if (!m_rewardIDToRewardIndex.TryGetValue(sRewardID, out index))
            index = -1;
        return index;
    }
    public CustomReward GetReward(string sRewardID)
    {
        int index = GetRewardIndex(sRewardID);
        if (index < 0)
            return null;
        return rewardList[index];
    }

    public bool CalcIsRewardUnlocked(int nReward, List<LevelProgress> progressList)
    {
        return true;
    }

    public void FromJSON(Hashtable progressionTable)
    {
        ArrayList rewards = null;
        JSONHelper.TryGetArray(progressionTable, "rewardList", ref rewards);
        // Entries are matched by ID and updated in place; entries without a rewardID are skipped.
        for (int i = 0; i < rewards.Count; i++)
        {
            Hashtable rewardTable = rewards[i] as Hashtable;
            string rewardID = null;
            JSONHelper.TryGetString(rewardTable, "rewardID", ref rewardID);
            if (rewardID == null)
                continue;
            int rewardIndex = -1;
            if (!m_rewardIDToRewardIndex.TryGetValue(rewardID, out rewardIndex))
                rewardIndex = -1;
            CustomReward reward = null;
            if (rewardIndex < 0)
                reward = new CustomReward();
            else
            {
                AssertValidIndex(rewardIndex);
                reward = rewardList[rewardIndex];
            }
            reward.FromJSON(rewardTable);
        }
    }
    public void ToJSON(Hashtable table)
    {
        ArrayList rewards = new ArrayList();
        foreach (CustomReward reward in rewardList)
        {
            Hashtable rewardTable = new Hashtable();
            reward.ToJSON(rewardTable);
            rewards.Add(rewardTable);
        }
        table["rewardList"] = rewards;
    }
}
