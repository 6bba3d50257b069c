/*
 * An asset describing scratcher rewards: tiers of reward sets, each set a list of gifts with
 * quantities plus a presentation prefab, and presentation entries looked up by string ID. The
 * asset is loaded from Resources, and ConstructRewardList then draws sets at random from one tier.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScratcherRewardsRes : ScriptableObject
{
    [System.Serializable]
    public class RewardItem
    {
        public zFriendFlixUser.GiftTypes m_GiftType;
        public int m_Quantity = 1;
    }

    [System.Serializable]
    public class RewardSet2
    {
        public List<RewardItem> m_ItemList;
        public GameObject m_PresentationPrefab;
    }

    [System.Serializable]
    public class RewardTier
    {
        public List<RewardSet2> m_SetList;
    }

    [System.Serializable]
    public class PresentationInfo
    {
        public string m_ID;
        public GameObject m_NodeDisplayPrefab;
    }

    public List<RewardTier> m_RewardTierList;
    public List<PresentationInfo> m_PresentationInfoList;

    public static ScratcherRewardsRes LoadResource()
    {
        // A missing asset yields null, while an asset of another type at this path makes the cast
        // throw.
        ScratcherRewardsRes res = (ScratcherRewardsRes)Resources.Load(@"ScratcherRewards/ScratcherRewardsRes");
        return res;
    }

    public List<RewardSet2> ConstructRewardList(int nTier, int nNumElements)
    {
        List<RewardSet2> list = new List<RewardSet2>();
        // Each slot makes its own RandomElement call on the same tier's set list, so nTier must be
        // a valid index into m_RewardTierList.
        for(int idx = 0; idx < nNumElements; ++idx)
            list.Add( AIUtils.RandomElement(m_RewardTierList[nTier].m_SetList) );
        return list;
    }

    public PresentationInfo GetPresentationInfo(string sID)
    {
        // Returns the first entry with a matching ID, or null when none matches.
        foreach (var pi in m_PresentationInfoList)
        {
            if (pi.m_ID == sID) return pi;
        }
        return null;
    }
}
