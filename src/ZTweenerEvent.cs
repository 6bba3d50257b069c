using UnityEngine;

/// <summary>
/// A tween that zTweener runs one step a frame: it moves m_Target's local position from where it is
/// to m_vTo over m_fDuration seconds. An event without a target is invalid.
/// </summary>
public class ZTweenerEvent : ZGameEvent
{
	public Transform m_Target;
	public Vector3 m_vTo;
	public float m_fDuration;

	Vector3 m_vFrom;
	float m_fElapsed;
	bool m_bStarted;

	public ZTweenerEvent(Transform target, Vector3 vTo, float fDuration)
	{
		m_Target = target;
		m_vTo = vTo;
		m_fDuration = fDuration;
	}

	public bool invalid
	{
		get { return m_Target == null; }
	}

	public bool done { get; private set; }

	public void Update()
	{
		if (invalid)
		{
			done = true;
			return;
		}
		if (!m_bStarted)
		{
			m_vFrom = m_Target.localPosition;
			m_bStarted = true;
		}
		m_fElapsed += Time.deltaTime;
		float t = m_fDuration > 0f ? Mathf.Clamp01(m_fElapsed / m_fDuration) : 1f;
		m_Target.localPosition = Vector3.Lerp(m_vFrom, m_vTo, t);
		done = t >= 1f;
	}
}
