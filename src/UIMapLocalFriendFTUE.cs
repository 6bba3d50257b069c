/*
 * Shows or hides a skip button, and declares an empty RefillMapHearts event type.
 */
using UnityEngine;


public class UIMapLocalFriendFTUE : MonoBehaviour
{
	public GameObject m_SkipButton;

	public void SetCanSkip(bool bCanSkip)
	{
		UIGlobal.setActiveSafe(m_SkipButton, bCanSkip);
	}
}

public class RefillMapHearts : ZGameEvent
{
}
