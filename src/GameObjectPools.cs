/*
 * Keeps one ZPool per prefab, keyed by the prefab GameObject, under a shared parent transform.
 * Setup must run first: it creates the map and registers every Inspector entry through AddEntry,
 * which other callers can also use. SetBoardSize rescales flagged entries, and TryBuild, GetPool
 * and IsPoolEmpty look pools up by prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPools : MonoBehaviour
{
    /// <summary>
    /// Raised in the constructor and lowered in the finalizer, so it counts instances not yet
    /// garbage-collected rather than only live components.
    /// </summary>
    public static int ms_nInstanceCount = 0;

    [Serializable]
    public struct Entry
    {
        public string m_Name;
        public GameObject m_Object;
        public int m_PoolSize;
        public bool m_HideOffScreen;
        public bool m_SetByBoardSize;
        public float m_BoardSizeMultiplier;
    }

    public List<Entry> m_Objects;

    private Dictionary<GameObject, ZPool> m_ObjectToPool;
    private Transform m_tParent;

    private GameObjectPools()
    {
        ++ms_nInstanceCount;
    }

    ~GameObjectPools()
    {
        --ms_nInstanceCount;
    }

    /// <summary>
    /// Nothing in this class assigns it; callers read it as the shared instance.
    /// </summary>
    public static GameObjectPools get
    {
        get;
        set;
    }

    public void Setup(Transform tParent)
    {
        m_tParent = tParent;
        // Rebuilt on each Setup, so calling Setup again drops earlier pools from the map.
        m_ObjectToPool = new Dictionary<GameObject, ZPool>();

        foreach (Entry e in m_Objects)
        {
            AddEntry(e.m_Object, e.m_PoolSize, e.m_HideOffScreen);
        }
    }

    public void SetBoardSize(int nCount)
    {
        foreach (Entry e in m_Objects)
        {
            if (e.m_SetByBoardSize)
            {
                // Capacity is rounded up: nCount 81 with multiplier 0.5 gives 40.5, so 41.
                SetBoardSize(e.m_Object, Mathf.CeilToInt(nCount * e.m_BoardSizeMultiplier));
            }
        }
    }

    private void SetBoardSize(GameObject pObject, int nCount)
    {
        // Forcing setting capacity of pool to 0 when it has
        // any instantiated items will lead to program malfunction.
        bool bObjectEnabled = pObject.activeSelf;
        pObject.SetActive(false);

        if (!m_ObjectToPool.ContainsKey(pObject))
        {
            return;
        }

        ZPool pool = m_ObjectToPool[pObject];

        pool.SetCapacity(nCount);

        pObject.SetActive(bObjectEnabled);
    }

    public void AddEntry(GameObject pObject, int nPoolSize, bool bHideOffScreen)
    {
        // A prefab already pooled keeps its first pool; later size and hide settings are ignored.
        if (m_ObjectToPool.ContainsKey(pObject))
        {
            return;
        }

        bool bObjectEnabled = pObject.activeSelf;
        pObject.SetActive(false);

        // The prefab is inactive while its ZPool is constructed, and its previous activeSelf is
        // restored on the next line.
        m_ObjectToPool.Add(pObject, new ZPool(pObject, m_tParent, nPoolSize, bHideOffScreen));

        pObject.SetActive(bObjectEnabled);
    }

    public ZPool GetPool(GameObject goPrefab)
    {
        ZPool pool;
        // Yields null for a prefab with no pool.
        m_ObjectToPool.TryGetValue(goPrefab, out pool);
        return pool;
    }

    public GameObject TryBuild(GameObject goPrefab, Transform t = null, bool bAsChild = false, bool bBuildPool = false)
    {
        ZPool pool;
        // An unknown prefab yields null.
        if (m_ObjectToPool.TryGetValue(goPrefab, out pool))
        {
            GameObject goObject = pool.Get().gameObject;
            return goObject;
        }

        return null;
    }

    public bool IsPoolEmpty(GameObject goPrefab)
    {
        ZPool pool;

        // An unregistered prefab counts as empty.
        if (!m_ObjectToPool.TryGetValue(goPrefab, out pool))
        {
            return true;
        }

        if (pool.available <= 0)
        {
            return true;
        }

        return false;
    }
}
