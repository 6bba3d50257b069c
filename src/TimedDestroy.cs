/*
 * Destroys its GameObject a set time after each enable, counted in real or scaled time. Each
 * disable bumps a counter that every timer captured at its start, so timers from earlier enables
 * no longer match and do nothing.
 */
using UnityEngine;
using System.Collections;

public class TimedDestroy : MonoBehaviour 
{
	public float m_LifeTime;
	public bool m_UnscaledTime;
	private int nInstance;
	
	private void OnEnable()
	{
		if (m_LifeTime > 0.0f) 
		{
			if(m_UnscaledTime)
			{
				StartCoroutine(crDestroyRealTime(m_LifeTime));
			}
			else
			{
				StartCoroutine(crDestroyGameTime(m_LifeTime));
			}
		}
	}
	
	private void OnDisable()
	{
		++nInstance;
		if(m_LifeTime <= 0.0f)
		{
			// With no lifetime set, only this component is removed and the GameObject stays.
			Destroy(this);
		}
	}
	
	public IEnumerator crDestroyRealTime(float fTime)
	{
		int nI = nInstance;
		// Polling realtimeSinceStartup keeps this timer unaffected by Time.timeScale, unlike
		// WaitForSeconds.
		float fEndTime = Time.realtimeSinceStartup + fTime;
		while(fEndTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}
		CheckDest(nI);
	}
	
	public IEnumerator crDestroyGameTime(float fTime)
	{
		int nI = nInstance;
		yield return new WaitForSeconds(fTime);
		CheckDest(nI);
	}
	
	private void CheckDest(int nI)
	{
		if(nI == nInstance)
		{
			ZDestroy.Destroy (this.gameObject, 0.0f, true);
		}
	}
}
