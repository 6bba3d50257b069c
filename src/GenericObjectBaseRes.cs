/*
 * ScriptableObject listing base prefabs by string ID, together with their pooling settings. Setup
 * indexes the list and must run before any lookup. TrySetupObjectPools then registers pools with
 * GameObjectPools.get, and SetupObjectPoolsBoardSize resizes the board-scaled ones. Subclasses
 * extend this through the two virtual hooks, each called after the base work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericObjectBaseRes : ScriptableObject
{
    [Serializable]
    public class PrefabInfo
    {
        public string m_ID;
        public GameObject m_Prefab;
        public int m_PoolSize;
        public bool m_PooledHideOffScreen;
        public bool m_PoolSizeByBoardSize;
        public float m_BoardSizeMultiplier;
    }

    public List<PrefabInfo> m_BasePrefabInfoList;

    private Dictionary<string, PrefabInfo> m_BasePrefabInfoDictionary;

    public void Setup()
    {
        m_BasePrefabInfoDictionary = new Dictionary<string, PrefabInfo>();
        foreach (PrefabInfo prefabInfo in m_BasePrefabInfoList)
        {
            string sID = prefabInfo.m_ID;
            // Assigns through the indexer, so with duplicate IDs the last entry in the list wins.
            m_BasePrefabInfoDictionary[sID] = prefabInfo;
        }

        SetupInternal();
    }

    public GameObject GetBasePrefab(string sID)
    {
        PrefabInfo prefabInfo = null;
        m_BasePrefabInfoDictionary.TryGetValue(sID, out prefabInfo);
        if (prefabInfo == null)
        {
            return null;
        }

        return prefabInfo.m_Prefab;
    }

    public void TrySetupObjectPools()
    {
        foreach (KeyValuePair<string, PrefabInfo> pair in m_BasePrefabInfoDictionary)
        {
            PrefabInfo prefabInfo = pair.Value;
            // An entry with no fixed size is still pooled if it is sized by board. It starts at
            // its m_PoolSize until SetupObjectPoolsBoardSize sets a capacity.
            if (prefabInfo.m_PoolSize <= 0 && !prefabInfo.m_PoolSizeByBoardSize)
            {
                continue;
            }
            GameObjectPools.get.AddEntry(prefabInfo.m_Prefab, 
                                         prefabInfo.m_PoolSize,
                                         prefabInfo.m_PooledHideOffScreen);
        }

        TrySetupObjectPoolsInternal();
    }

    public void SetupObjectPoolsBoardSize(int nBoardSize)
    {
        foreach(KeyValuePair<string, PrefabInfo> pair in m_BasePrefabInfoDictionary)
        {
            PrefabInfo prefabInfo = pair.Value;
            if (!prefabInfo.m_PoolSizeByBoardSize)
            {
                continue;
            }
            // Skips prefabs that were never pooled, for example when TrySetupObjectPools has not
            // run.
            ZPool spawnPool = GameObjectPools.get.GetPool(prefabInfo.m_Prefab);
            if (spawnPool == null)
            {
                continue;
            }
            // Rounded up: a board size of 64 with multiplier 0.3 gives 19.2, so capacity 20.
            spawnPool.SetCapacity(Mathf.CeilToInt(nBoardSize * prefabInfo.m_BoardSizeMultiplier));
        }
    }


    protected virtual void SetupInternal()
    {
        
    }

    protected virtual void TrySetupObjectPoolsInternal()
    {
        
    }
}
