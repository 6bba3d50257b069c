/*
 * Fills one tier's reward panel. Setup finds the custom reward whose ID matches the tier's reward
 * ID, lists its gifts and counts those that are not unlimited hearts. That count picks which slot
 * of m_CollectionRewards is shown. The shown slot displays either the collected amount or a
 * completion object, depending on progress up to the tier, and every other slot is hidden.
 */
using UnityEngine;
using System;

public class UICustomCollectionReward : MonoBehaviour 
{
    [Serializable]
    public class UICollectionRewardInfo
    {
        public UILabel    m_TeacupAmountNotCollected;
        public GameObject m_TeacupCollectionComplete;
        public GameObject m_ItemParent;
        public GameObject m_TeacupAmountEnable;
    };

	/// <summary>
	/// Tier number counted from 1; it is turned into a list index by subtracting one.
	/// </summary>
	public int m_Tier;
    public UICollectionRewardInfo[] m_CollectionRewards;

	public UIPurchaseContentsList   m_GiftContents;


    void Start()
    {
        Setup();
    }
    
    void Setup()
	{
		if ( GameEventManager.get.activeEvent.m_CustomCollection != null  &&  GameEventManager.get.activeEvent.m_CustomRewards != null )
		{
			int numRequired = 0;
            string customRewardID = GameEventManager.get.activeEvent.m_CustomCollection.tierList[m_Tier - 1].customRewardID;
			if ( m_GiftContents  != null )
			{
                foreach ( CustomReward iReward in GameEventManager.get.activeEvent.m_CustomRewards.rewardList )
                {
                    if ( iReward.rewardID == customRewardID )
                    {
                        m_GiftContents.Setup (iReward.gifts);
                        // For example, a reward of three gifts that includes one unlimited heart
                        // gives numRequired 2. If m_GiftContents is null, no reward is examined
                        // and numRequired stays 0.
                        numRequired = iReward.gifts.Count;
                        foreach (CustomGift gift in iReward.gifts)
                        {
                            if (gift.gift == zFriendFlixUser.GiftTypes.UnlimitedHeart)
                            {
                                numRequired--;
                            }
                        }
                    }
                }
			}

            for ( int iCoin = 0; iCoin < m_CollectionRewards.Length; iCoin++ )
            {
                UICollectionRewardInfo rewardInfo = m_CollectionRewards[ iCoin ];
                // Only the slot at index numRequired is shown; with numRequired 2, only the third
                // entry is active.
                if ( iCoin == numRequired )
                {
					int numCollected    = 0;
					int numTotalInRound = 0;
					GameEventManager.get.activeEvent.m_CustomCollection.GetTotalCollectedAndCollectionItemsUpToTier( ref numCollected, ref numTotalInRound, ( m_Tier - 1 ) );
					UIGlobal.setLabelTextSafe( rewardInfo.m_TeacupAmountNotCollected, numCollected.ToString() );
					// The amount label stays visible until the collected count reaches the total
					// for the tier, after which the complete object replaces it.
					if ( numCollected < numTotalInRound )
					{
						UIGlobal.setActiveSafe( rewardInfo.m_TeacupCollectionComplete, false );
						UIGlobal.setActiveSafe( rewardInfo.m_TeacupAmountNotCollected, true );
					}
					else
					{
						UIGlobal.setActiveSafe( rewardInfo.m_TeacupCollectionComplete, true );
						UIGlobal.setActiveSafe( rewardInfo.m_TeacupAmountNotCollected, false );
					}
                    UIGlobal.setActiveSafe( rewardInfo.m_ItemParent, true );
                    UIGlobal.setActiveSafe( rewardInfo.m_TeacupAmountEnable, true );
                }
                else
                {
					UIGlobal.setActiveSafe( rewardInfo.m_TeacupCollectionComplete, false );
					UIGlobal.setActiveSafe( rewardInfo.m_TeacupAmountNotCollected, false );
                    UIGlobal.setActiveSafe( rewardInfo.m_ItemParent, false );
					UIGlobal.setActiveSafe( rewardInfo.m_TeacupAmountEnable, false );
                }
			}
		}
	}
}
