/*
 * Configures one tier gift icon in the collection popup. SetupGift copies the given tier and
 * textures into a private settings object. It then shows the open or closed gift texture,
 * depending on whether the event's active tier index has reached that tier. It turns on the coin
 * group of the requested type only when that tier's reward contains coins. TierGiftSettings and
 * CoinGroup are serializable, so the map popup can author them per layout and pass their values
 * into SetupGift.
 */
using UnityEngine;
using System;

public class CustomCollectionTierGift : MonoBehaviour
{
    [Serializable]
    public class TierGiftSettings
    {
        public int m_TierToOpenAt;
        public Texture m_GiftClosedTextureReplacement;
        public Texture m_GiftOpenTextureReplacement;
        public bool m_EnableTopTwinkleFX;
        public GameObject m_GiftPrefab;
        public GameObject m_GiftTransform;
        public CoinGroupType m_CoinGroupType;
    }

    public enum CoinGroupType
    {
        Small,
        Large,
    }

    [Serializable]
    public class CoinGroup
    {
        public CoinGroupType m_Type;
        public GameObject m_GameObjectRoot;
    }

    public UITexture m_GiftClosedTexture;
    public UITexture m_GiftOpenTexture;
    public GameObject m_TopTwinkleFX;
    public UILabel m_RequiredAmountForGiftLabel;

    private TierGiftSettings m_giftSettings = new TierGiftSettings();
    public System.Collections.Generic.List<CoinGroup> m_CoinGroups = new System.Collections.Generic.List<CoinGroup>();

    public void SetupGift(int nTier, Texture closedTexture, Texture openTexture, bool enableTopTwinkle,
                          CoinGroupType coinGroupType, int nRequiredAmountForGift)
    {
        m_giftSettings.m_TierToOpenAt = nTier;
        m_giftSettings.m_GiftClosedTextureReplacement = closedTexture;
        m_giftSettings.m_GiftOpenTextureReplacement = openTexture;
        m_giftSettings.m_EnableTopTwinkleFX = enableTopTwinkle;
        m_RequiredAmountForGiftLabel.text = UIGlobal.Localize("#Collection_Popup_RewardReq", nRequiredAmountForGift);

        GameEvent activeEvent = GameEventManager.get.activeEvent;
        if (activeEvent != null)
        {
            CustomCollection collection = activeEvent.m_CustomCollection;
            if (collection != null)
            {
                int progressTierIndex = activeEvent.m_Progress.collectionActiveIndex;
                // A reward counts as open once the active tier index reaches the gift's tier; for
                // example, index 2 opens the gifts for tiers 1 and 2 but not tier 3.
                bool isRewardActive = progressTierIndex >= m_giftSettings.m_TierToOpenAt;

                m_GiftClosedTexture.gameObject.SetActive(!isRewardActive);
                m_GiftClosedTexture.mainTexture = m_giftSettings.m_GiftClosedTextureReplacement;

                m_GiftOpenTexture.gameObject.SetActive(isRewardActive);
                m_GiftOpenTexture.mainTexture = m_giftSettings.m_GiftOpenTextureReplacement;

                // Every coin group is hidden first, so a repeated setup does not leave an earlier
                // group visible.
                foreach (CoinGroup iGroup in m_CoinGroups)
                {
                    iGroup.m_GameObjectRoot.SetActive(false);
                }

                // Tiers are numbered from 1 here, so tier 1 reads the first reward in the list.
                CustomReward tierReward = activeEvent.m_CustomRewards.rewardList[m_giftSettings.m_TierToOpenAt - 1];
                foreach (CustomGift iGift in tierReward.gifts)
                {
                    if (iGift.gift == zFriendFlixUser.GiftTypes.Coins)
                    {
                        // Matching uses the coinGroupType argument rather than the stored
                        // settings, and the loop stops after the first coins gift, so several coin
                        // gifts still switch the groups on only once.
                        foreach (CoinGroup group in m_CoinGroups)
                        {
                            if (group.m_Type == coinGroupType)
                            {
                                group.m_GameObjectRoot.SetActive(true);
                            }
                        }
                        break;
                    }
                }

                m_TopTwinkleFX.SetActive(m_giftSettings.m_EnableTopTwinkleFX);
            }
        }
    }
}
