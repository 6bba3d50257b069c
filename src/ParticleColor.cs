/*
 * Sets one color on the m_Color field of every listed particle trail.
 */
using System.Collections.Generic;

using UnityEngine;

public class ParticleColor : MonoBehaviour
{
    public List< ParticleTrail > m_ParticleTrails;

    public void SetColor( Color color )
    {
        for ( int nI = 0; nI < m_ParticleTrails.Count; nI++ )
        {
            m_ParticleTrails[ nI ].m_Color = color;
        }
    }
}
