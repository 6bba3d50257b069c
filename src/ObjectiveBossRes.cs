/*
 * Adds a throw prefab and its colour to the shared objective resources.
 */
using UnityEngine;

public class ObjectiveBossRes : ObjectiveBaseRes
{
    public GameObject m_bossThrowPrefab;
    public Color m_bossThrowColor;
}
