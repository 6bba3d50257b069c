/*
 * Counts down to the end of the available event through UIDayTimer. Remaining times of 24 hours or
 * more are simplified, and when the timer ends it can destroy m_ObjectToDestroy, or its own
 * GameObject if none is set. With no event it reports MinValue.
 */
using UnityEngine;
using System;

public class UIGameEventTimer : UIDayTimer
{
	public bool m_DestroyWhenOver;
	public GameObject m_ObjectToDestroy;

	public override TimeSpan TimeRemaining()
	{
		GameEvent eventData = GameEventManager.get.availableEvent;
		if (eventData != null)
			return (eventData.GetEndDate() - DateTime.Now);
		
		return  TimeSpan.MinValue;
	}
	
	public override bool SimplifiedTimer(int hours)
	{
		return (hours >= 24);
	}
	
	public override void OnTimerEnd()
	{
		if(m_DestroyWhenOver)
		{
			if(m_ObjectToDestroy == null)
			{
				m_ObjectToDestroy = gameObject;
			}
			ZDestroy.Destroy(m_ObjectToDestroy);
		}
	}
}
