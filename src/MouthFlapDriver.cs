using UnityEngine;

/// <summary>
/// Flaps the head's jaw up and down while enabled (the body switches it on while its character
/// talks); the jaw goes back to rest when it is switched off.
/// </summary>
public class MouthFlapDriver : MonoBehaviour
{
	public float m_OpenDistance = 0.2f;
	public float m_FlapsPerSecond = 6f;

	Transform m_Jaw;
	Vector3 m_vJawRest;
	float m_fTime;

	public void SetJaw(Transform jaw)
	{
		if (m_Jaw != null)
		{
			m_Jaw.localPosition = m_vJawRest;
		}
		m_Jaw = jaw;
		if (m_Jaw != null)
		{
			m_vJawRest = m_Jaw.localPosition;
		}
	}

	void Update()
	{
		if (m_Jaw == null)
		{
			return;
		}
		m_fTime += Time.deltaTime;
		float fOpen = Mathf.Abs(Mathf.Sin(m_fTime * m_FlapsPerSecond * Mathf.PI));
		m_Jaw.localPosition = m_vJawRest - new Vector3(0f, m_OpenDistance * fOpen, 0f);
	}

	void OnDisable()
	{
		m_fTime = 0f;
		if (m_Jaw != null)
		{
			m_Jaw.localPosition = m_vJawRest;
		}
	}
}
