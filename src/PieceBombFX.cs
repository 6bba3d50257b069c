/*
 * Switches a bomb effect from transit to arrival. It plays the arrival particles and stops every
 * trail particle system. Nothing happens when no arrival object is set.
 */
using UnityEngine;

// -----------------------------------------------------------------------------
public class PieceBombFX : MonoBehaviour 
{
	public GameObject m_Arrived;
   	public GameObject m_TrailFX;

	public void StartPostTransitFX()
	{
		if (m_Arrived != null)
		{
			ParticleSystem arrivedPS = m_Arrived.GetComponent<ParticleSystem>();
			arrivedPS.Play();

			// Includes particle systems on the trail object itself as well as its children.
			ParticleSystem[] trailPSs = m_TrailFX.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem trailPS in trailPSs)
			{
				trailPS.Stop();
			}
		}
	}
}
