/*
 * Serializable color with a weight; the two range fields are marked NonSerialized, so they are not
 * saved and stay zero until code sets them.
 */
using UnityEngine;
using System;

[Serializable]
public struct ColorWeight
{
    public Color m_Color;
    public float m_Weight;

    [NonSerialized]
    public float m_EndProbabilityRange;
    [NonSerialized]
    public float m_BeginProbabilityRange;
}
