/*
 * Serializable pairing of a Color with an integer emission burst value.
 */
using UnityEngine;
using System;

[Serializable]
public struct ColorEmission
{
    public Color m_Color;
    public int m_EmissionBurst;
}
