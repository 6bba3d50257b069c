using System.Collections;
using UnityEngine;

// Destroys game objects, null-safe. A delay counts game time, or real time when bRealTime is set
// (for objects that must go away while the game is paused or slowed).
public static class ZDestroy
{
	private class Timer : MonoBehaviour
	{
		public IEnumerator crDestroyRealTime(GameObject go, float fDelay)
		{
			float fEnd = Time.unscaledTime + fDelay;
			while (Time.unscaledTime < fEnd)
			{
				yield return null;
			}
			if (go != null)
			{
				Object.Destroy(go);
			}
		}
	}

	private static Timer ms_Timer;

	public static void Destroy(GameObject go)
	{
		Destroy(go, 0f, false);
	}

	public static void Destroy(GameObject go, float fDelay)
	{
		Destroy(go, fDelay, false);
	}

	public static void Destroy(GameObject go, float fDelay, bool bRealTime)
	{
		if (go == null)
		{
			return;
		}
		if (fDelay <= 0f)
		{
			Object.Destroy(go);
		}
		else if (!bRealTime)
		{
			Object.Destroy(go, fDelay);
		}
		else
		{
			if (ms_Timer == null)
			{
				GameObject timerObject = new GameObject("ZDestroy");
				Object.DontDestroyOnLoad(timerObject);
				ms_Timer = timerObject.AddComponent<Timer>();
			}
			ms_Timer.StartCoroutine(ms_Timer.crDestroyRealTime(go, fDelay));
		}
	}
}
