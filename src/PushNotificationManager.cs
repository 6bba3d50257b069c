/*
 * Keeps template ids for each gift type, plus two other template ids, and exposes the lookup
 * through a static Instance that Awake sets and OnDestroy clears. The inspector array
 * m_NotificationsForGift is the starting data. Each GameConfigUpdatedEvent overwrites matching
 * entries from config and appends new ones. Callers of FindNotificationForGift must handle null,
 * both when no manager exists and when a gift type has no entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Responsibility: holds the template ids for gifts and any push event and handles dispatching a notification for sent gifts.
/// Purity: Mutable, Singleton
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    /// <summary>
    /// Template pair for one gift type; the invalid and -1 defaults stay until the inspector or a
    /// config entry sets them.
    /// </summary>
    [System.Serializable]
    public class GiftPushNotificationLink
    {
        public zFriendFlixUser.GiftTypes m_GiftType = zFriendFlixUser.GiftTypes.invalid;
        public int m_RequestTemplateID = -1;
        public int m_SendTemplateID = -1;
        public bool m_RequireRequestForSend = true;
    }

    public GiftPushNotificationLink[] m_NotificationsForGift;
    public int m_PassFriendTemplateID = -1;
    public int m_FriendConnectedTemplateID = -1;

    public static PushNotificationManager Instance { get; private set; }

    ZEventBank m_EventBank;

    #region Unity Events

    void Awake()
    {
        Instance = this;
        // The bank is built around the GameConfigUpdatedEvent listener, which is the only path by
        // which config data reaches this component.
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdatedEvent)
        );
    }

    void OnDestroy()
    {
        Instance = null;
        if (m_EventBank != null)
        {
            m_EventBank.RemoveAll();
            m_EventBank = null;
        }
    }

    #endregion

    /// <summary>
    /// Linear scan that returns the first link with a matching type, so a duplicate type later in
    /// the array is never returned; it returns null when nothing matches.
    /// </summary>
    GiftPushNotificationLink FindNotificationForGiftInstance(zFriendFlixUser.GiftTypes eGiftType)
    {
        for (int i = 0; i < m_NotificationsForGift.Length; i++)
        {
            GiftPushNotificationLink aLink = m_NotificationsForGift[i];
            if (aLink.m_GiftType == eGiftType)
            {
                return aLink;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null instead of throwing when no manager exists, for example before Awake or after
    /// OnDestroy.
    /// </summary>
    public static GiftPushNotificationLink FindNotificationForGift(zFriendFlixUser.GiftTypes eGiftType)
    {
        if (Instance == null) {
            return null;
        }
        return Instance.FindNotificationForGiftInstance(eGiftType);
    }

    void OnGameConfigUpdatedEvent(GameConfigUpdatedEvent oEvent)
    {
        // Each entry's key names a gift type and its value is "request,send,requireRequest"; "12,
        // 34, true" gives ids 12 and 34 and true, since int.Parse and bool.Parse accept
        // surrounding spaces.
        Dictionary<string, string> gifts = GameConfig.GetPrefixSet("PushNotificationManager");
        foreach (var giftData in gifts)
        {
            // Each entry has its own try, so an unknown name, a value with fewer than three parts
            // or a bad number is logged, only that entry is skipped, and the loop continues.
            try
            {
                zFriendFlixUser.GiftTypes eGiftType = (zFriendFlixUser.GiftTypes)System.Enum.Parse(typeof(zFriendFlixUser.GiftTypes), giftData.Key.Trim());
                // invalid parses like any other name, so it is rejected here instead of producing
                // a link for that type.
                if (eGiftType == zFriendFlixUser.GiftTypes.invalid)
                {
                    Debug.LogErrorFormat("PushNotificationManager recieved a config value with an invaild gift type of \"{0}\".", giftData.Key.Trim());
                    continue;
                }

                string[] parts = giftData.Value.Split(',');

                int nRequest = int.Parse(parts[0]);
                int nSend = int.Parse(parts[1]);
                bool bRequireRequestForSend = bool.Parse(parts[2]);

                GiftPushNotificationLink oLink = FindNotificationForGiftInstance(eGiftType);
                if (oLink == null)
                {
                    oLink = new GiftPushNotificationLink();
                    oLink.m_GiftType = eGiftType;

                    // Grows the array by one, copies the existing links in order and puts the new
                    // link last.
                    GiftPushNotificationLink[] oLinks = new GiftPushNotificationLink[m_NotificationsForGift.Length + 1];
                    m_NotificationsForGift.CopyTo(oLinks, 0);
                    oLinks[oLinks.Length - 1] = oLink;

                    m_NotificationsForGift = oLinks;
                }

                oLink.m_RequestTemplateID = nRequest;
                oLink.m_SendTemplateID = nSend;
                oLink.m_RequireRequestForSend = bRequireRequestForSend;
            }
            catch (System.Exception exp)
            {
                Debug.LogException(exp);
            }
        }

        // These two ids are read from Config, not GameConfig, and outside the per-entry try, so an
        // exception raised here is not caught by this method.
        m_PassFriendTemplateID = Config.getValue<int>("PassFriendPushNotificationTemplateID", m_PassFriendTemplateID);
        m_FriendConnectedTemplateID = Config.getValue<int>("FirstLoginPushNotificationTemplateID", m_FriendConnectedTemplateID);
    }
}
