/*
 * Subscribes to ZTweenerEvent while enabled; each event that is neither invalid nor done gets a
 * coroutine that calls its Update once per frame until it reports done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class zTweener : MonoBehaviour
{
	private ZEventBank m_EventBank;

	private void OnEnable()
	{
		m_EventBank = new ZEventBank(ZEventBank.Listener(new ZEventSystem.EventDelegate<ZTweenerEvent>(OnZTweenerEvent)));
	}

	private void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	private void OnZTweenerEvent(ZTweenerEvent e)
	{
		if (e.invalid || e.done)
			return;

		StartCoroutine(crTween(e));
	}

	private IEnumerator crTween(ZTweenerEvent e)
	{
		while (!e.done)
		{
			e.Update();
			yield return null;
		}
	}
}
