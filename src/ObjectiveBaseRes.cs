/*
 * Extends GenericObjectBaseRes with one serialized GameObject, m_OrderIcon, for objective
 * resources.
 */
using UnityEngine;

public class ObjectiveBaseRes : GenericObjectBaseRes
{
    public GameObject m_OrderIcon;
}
