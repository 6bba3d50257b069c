/*
 * Shows or hides objects according to whether the player's current life type matches each entry's.
 * It refreshes on enable and on game event state updates or restarts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggleForLifeType : MonoBehaviour
{
    public bool m_BasedOnAvailableEvent;

    [Serializable]
    public class ToggleEventData
    {
        public GameObject m_Object;
        public ProgressTracking.LifeType m_LifeType;
        public bool m_Enable = true;
    };

    public List<ToggleEventData> m_ObjectsToToggle = new List<ToggleEventData>();

    private ZEventBank m_EventBank;

    void OnEnable()
    {
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<GameEventStateUpdatedEvent>((e) =>
            {
                ToggleObjects();
            }),
            ZEventBank.Listener<GameEventStateRestartedEvent>((e) =>
            {
                ToggleObjects();
            })
        );

        ToggleObjects();
    }

    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void ToggleObjects()
    {
        // Holds the available event rather than the active one, and it is consulted only when
        // m_BasedOnAvailableEvent is set.
        GameEvent activeEvent = GameEventManager.get.availableEvent;
        foreach (ToggleEventData data in m_ObjectsToToggle)
        {
            bool bMeetsReq = Game.Get.progressTracking.currentLifeType == data.m_LifeType;
            if(m_BasedOnAvailableEvent && activeEvent != null)
            {
                // A match from either source is enough, so the available event can widen the match
                // but never narrow it.
                bMeetsReq |= activeEvent.m_Data.m_LifeType == data.m_LifeType;
            }

            // With m_Enable false the result inverts, and the object shows only when there is no
            // match.
            if (bMeetsReq)
            {
                data.m_Object.SetActive(data.m_Enable);
            }
            else
            {
                data.m_Object.SetActive(!data.m_Enable);
            }
        }
    }
}
