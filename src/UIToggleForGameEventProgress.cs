/*
 * Switches objects by whether listed levels of the active event have a positive high score. It
 * refreshes on enable, on progress updates and on event restarts. With no active event, nothing
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggleForGameEventProgress : MonoBehaviour
{
    [Serializable]
    public class ToggleEventProgressData
    {
        public GameObject m_Object;
        public string m_LevelProgressRequired;
        public bool m_Enable = true;
    };

    public List<ToggleEventProgressData> m_ObjectsToToggle = new List<ToggleEventProgressData>();
    
    private ZEventBank m_EventBank;

    void OnEnable()
    {
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<ProgressUpdatedEvent>((e) =>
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
        GameEvent activeEvent = GameEventManager.get.activeEvent;
        if(activeEvent == null)
        {
            return;
        }

        foreach (ToggleEventProgressData data in m_ObjectsToToggle)
        {
            // m_LevelProgressRequired is a comma-separated list of 1-based level numbers, and any
            // one scored level meets the requirement; for example, "1,3" checks levels[0] and
            // levels[2].
            string[] levels = data.m_LevelProgressRequired.Split(',');
            bool bMeetsReq = false;
            for(int i = 0; i < levels.Length; ++i)
            {
                int intTest = 0;
                // Items that fail to parse are skipped.
                if(int.TryParse(levels[i], out intTest) && activeEvent.m_Progress.levels[intTest - 1].highScore > 0)
                {
                    bMeetsReq = true;
                }
            }

            if (bMeetsReq)
            {
                // m_Enable sets the polarity: when false, the object is hidden when the
                // requirement is met and shown otherwise.
                data.m_Object.SetActive(data.m_Enable);
            }
            else
            {
                data.m_Object.SetActive(!data.m_Enable);
            }
        }
    }
}
