/*
 * ZGameEvent carrying a single active flag, which its constructor supplies.
 */
using UnityEngine;
using Facebook;

public class GameEventStateUpdatedEvent : ZGameEvent
{
	public bool m_bActive;

	public GameEventStateUpdatedEvent(bool bActive)
	{
		m_bActive = bActive;
	}
}
