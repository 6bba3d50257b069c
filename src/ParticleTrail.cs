using UnityEngine;

/// <summary>
/// A trail of particles in m_Color: a new colour reaches the trail's material on the next frame.
/// </summary>
public class ParticleTrail : MonoBehaviour
{
	public Color m_Color = Color.white;

	Renderer m_Renderer;

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	void LateUpdate()
	{
		if (m_Renderer != null && m_Renderer.material != null && m_Renderer.material.color != m_Color)
		{
			m_Renderer.material.color = m_Color;
		}
	}
}
