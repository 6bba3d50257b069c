/*
 * Shows or hides each listed object according to whether the current game event's announcement
 * window, date window and level check match that entry's expected values. It rechecks on enable,
 * on each game event state update or restart, and every frame when m_CheckAsTimer is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIToggleForEventCanRun : MonoBehaviour
{
	ZEventBank m_EventBank;

	[System.Serializable]
	public class ToggleEventData
	{
		public GameObject m_Object;
		public bool m_InAvailableTimeWindow;
		public bool m_InAnnounceableTimeWindow;
		public bool m_IsUserAtLevel;
		public bool m_Enable = true;
	}

	public bool m_CheckAsTimer = false;
	public List<ToggleEventData> m_ObjectsToToggle = new List<ToggleEventData>();

	void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<GameEventStateUpdatedEvent>(
				delegate(GameEventStateUpdatedEvent e)
				{
					ToggleObjects();
				}),
			ZEventBank.Listener<GameEventStateRestartedEvent>(
				delegate(GameEventStateRestartedEvent e)
				{
					ToggleObjects();
				})
			);

		ToggleObjects();
		
		if(m_CheckAsTimer)
			StartCoroutine(crTimedCheck());
	}

	IEnumerator crTimedCheck()
	{
		while(true)
		{
			ToggleObjects();
			yield return null;
		}
	}
	
	void OnDisable() 
	{
		m_EventBank.RemoveAll();
	}
	
	public void ToggleObjects()
	{
		// Prefers the active event, then the available one, then the announceable one; with none,
		// nothing is toggled.
		GameEvent eventData = GameEventManager.get.activeEvent;
		if(eventData == null)
		{
			eventData = GameEventManager.get.availableEvent;
		}
		if(eventData == null)
		{
			eventData = GameEventManager.get.announceableEvent;
		}
		if(eventData == null)
		{
			return;
		}

		foreach(ToggleEventData curr in m_ObjectsToToggle)
		{
			// An object gets m_Enable only when all three checks match the entry, and the opposite
			// otherwise; for example, expecting available and at-level but not announceable
			// matches an event in its date window for a qualified user outside its announcement
			// window.
			bool enable = true;
			enable &= curr.m_InAnnounceableTimeWindow == eventData.IsInAnnouncementDateWindow();
			enable &= curr.m_InAvailableTimeWindow == eventData.IsInDateWindow();
			enable &= curr.m_IsUserAtLevel == eventData.IsUserAtMinLevel();

			if(enable)
			{
				curr.m_Object.SetActive(curr.m_Enable);
			}
			else
			{
				curr.m_Object.SetActive(!curr.m_Enable);
			}
		}
	}
}
