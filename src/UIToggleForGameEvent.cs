/*
 * Shows or hides configured objects according to which game event is active. ToggleObjects runs on
 * enable, and again whenever a game event state update or restart is raised, until the component
 * is disabled. Each entry matches the event type against its lists, where All matches any type. An
 * entry can add further checks on collection progress and on the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggleForGameEvent : MonoBehaviour
{
    /// <summary>
    /// When no event is active, the available event is used instead.
    /// </summary>
    public bool m_BasedOnAvailableEvent;

    [Serializable]
    public class ToggleEventData
    {
        public GameObject m_Object;
        public List<GameEventData.EventType> m_EventTypesToEnableFor;
        public List<GameEventData.EventType> m_EventTypesToCheckForSpecialData;
        public List<GameEventData.EventType> m_EventTypesToCheckMapFor;
        public List<string> m_MapsToEnableFor;
        public List<GameObject> m_ObjectsToDisableIfConditionsMet;
        public bool m_CheckSelectedLevelEventAvailable = false;
    };

    public List<ToggleEventData> m_ObjectsToToggle = new List<ToggleEventData>();

    private ZEventBank m_EventBank;

    void OnEnable()
    {
        // Listeners are rebuilt on every enable and dropped on disable, so disabled instances
        // ignore updates.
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
        // With no event at all the type stays None, so only entries that list None or All can be
        // enabled.
        GameEventData.EventType activeEventType = GameEventData.EventType.None;
        GameEvent activeEvent = GameEventManager.get.activeEvent;
        if (activeEvent == null && m_BasedOnAvailableEvent)
        {
            activeEvent = GameEventManager.get.availableEvent;
        }
        if (activeEvent != null)
        {
            activeEventType = activeEvent.m_Data.m_EventType;
        }

        foreach (ToggleEventData data in m_ObjectsToToggle)
        {
            bool bEnable = true;
            // An entry can be enabled only if its type list matches; the checks below can only
            // turn it off.
            if (data.m_EventTypesToEnableFor.Contains(activeEventType) || data.m_EventTypesToEnableFor.Contains(GameEventData.EventType.All))
            {
                if (data.m_EventTypesToCheckForSpecialData.Contains(activeEventType) || data.m_EventTypesToCheckForSpecialData.Contains(GameEventData.EventType.All))
                {
                    //Collection
                    if (activeEventType == GameEventData.EventType.Collection && activeEvent != null && activeEvent.m_CustomCollection != null)
                    {
                        List<CustomCollection.PuzzleDropData> nextPuzzleDropData = activeEvent.m_CustomCollection.GetPuzzleDropDataList();

                        // True when there is an active tier and the selected level has no progress
                        // record or is not yet completed in it.
                        bool bWantPuzzleLevel = false;
                        CustomCollectionInfo activeTier = activeEvent.m_CustomCollection.GetActiveTierData();
                        if (activeTier != null)
                        {
                            CollectionLevelProgress activeProgress = activeEvent.m_CustomCollection.GetActiveLevelProgress();
                            if (activeProgress == null || !activeProgress.HasCompletedLevel(Game.Get.selected.levelIndex))
                            {
                                bWantPuzzleLevel = true;
                            }
                        }

                        // Example: with no drops left and the selected level already completed,
                        // the entry is disabled; with no drops left but the level not completed,
                        // it stays enabled.
                        if (nextPuzzleDropData == null || nextPuzzleDropData.Count < 1)
                        {
                            if (!bWantPuzzleLevel)
                            {
                                bEnable = false;
                            }
                        }
                    }
                }

                if (bEnable && (data.m_EventTypesToCheckMapFor.Contains(activeEventType) || data.m_EventTypesToCheckMapFor.Contains(GameEventData.EventType.All)))
                {
                    // The map tested is always "Main", so a non-empty map list that lacks it
                    // disables the entry.
                    string testMap = "Main";
                    if (data.m_MapsToEnableFor.Count > 0 && !data.m_MapsToEnableFor.Contains(testMap))
                    {
                        bEnable = false;
                    }
                }
            }
            else
            {
                bEnable = false;
            }

            if (data.m_Object)
            {
                data.m_Object.SetActive(bEnable);
            }

            // These extra objects are only switched off when the conditions hold; nothing here
            // turns them back on.
            if(bEnable)
            {
                foreach(GameObject go in data.m_ObjectsToDisableIfConditionsMet)
                {
                    go.SetActive(false);
                }
            }
        }
    }
}
