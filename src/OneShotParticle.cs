using UnityEngine;

/// <summary>
/// A particle effect that plays once and removes itself when its longest system has finished.
/// </summary>
public class OneShotParticle : MonoBehaviour
{
	// Added to the computed lifetime so the last particles fade out before the object goes.
	public float m_ExtraTime = 0.0f;
	// Passed to ZDestroy so the removal runs even while the game is paused.
	public bool m_PauseIgnore = false;

	/// <summary>
	/// Seconds until every particle system under this object has finished: start delay plus
	/// duration, plus the extra time.
	/// </summary>
	public float destroyTime
	{
		get
		{
			float fLongest = 0.0f;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				fLongest = Mathf.Max(fLongest, ps.startDelay + ps.duration);
			}
			return fLongest + m_ExtraTime;
		}
	}

	void Start()
	{
		ZDestroy.Destroy(gameObject, destroyTime, m_PauseIgnore);
	}
}
