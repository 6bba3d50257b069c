/*
 * Fills a reward-collect screen for one CustomReward. It passes the reward's gifts to whichever
 * contents widgets are assigned and shows only the setup object whose ID matches the reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICustomRewardsCollect : MonoBehaviour
{
    public UIPurchaseContentsList m_PurchaseContentsList;
    public UIPurchaseContentsRandomItems m_PurchaseContentsRandomItems;

    [System.Serializable]
    public class RewardsSetup
    {
        public string m_RewardId;
        public GameObject m_Enable;
    };

    public List<RewardsSetup> m_Rewards;

    public void Setup(CustomReward reward)
    {
        if (m_PurchaseContentsList != null)
            m_PurchaseContentsList.Setup(reward.gifts);
        foreach (var rd in m_Rewards)
        {
            // Every other setup object is hidden, so switching rewards needs no separate reset.
            if (rd.m_RewardId == reward.rewardID)
                rd.m_Enable.SetActive(true);
            else
                rd.m_Enable.SetActive(false);
        }
        if (m_PurchaseContentsRandomItems != null)
            m_PurchaseContentsRandomItems.Setup(reward.gifts);
    }
}
