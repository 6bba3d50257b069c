/*
 * Teleports an Actor found under this object back to m_ResetPosition whenever it comes near
 * m_ResetTrigger, and disables itself if either transform or the Actor is missing.
 */
using UnityEngine;
using System.Collections;

public class MapActorPositionReset : MonoBehaviour 
{
	public Transform m_ResetPosition;
	public Transform m_ResetTrigger;
	public float m_ResetTriggerDistance = 1.0f;
	Actor m_Actor;

	// Use this for initialization
	void Start () 
	{
		if(m_ResetPosition == null || m_ResetTrigger == null)
		{ enabled = false; return; }
		StartCoroutine(crFindActor());
	}

	IEnumerator crFindActor()
	{
		// Update returns early during this one-second wait, because m_Actor is still null.
		yield return new WaitForSeconds(1.0f);
		m_Actor = GetComponentInChildren<Actor>();
		if(m_Actor == null)
		{ enabled = false; yield break; }
	}

	// Update is called once per frame
	void Update () 
	{
		if(m_Actor == null)
		{ return; }

		// The comparison is strict: with the default 1.0, an actor exactly 1 unit away is not
		// reset.
		bool bResetTrigger = m_ResetTriggerDistance > Vector3.Distance(m_Actor.transform.position, m_ResetTrigger.position); 
		if(bResetTrigger == true)
		{
			m_Actor.transform.position = m_ResetPosition.transform.position;
		}
	}
}
