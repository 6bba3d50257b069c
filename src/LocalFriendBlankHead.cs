/*
 * Switches every object in m_ClickMeObjects on or off together, passing each one to
 * UIGlobal.setActiveSafe with the same flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalFriendBlankHead : MonoBehaviour
{
	public List<GameObject> m_ClickMeObjects = null;

	public void EnableClickMeObjects(bool bEnable)
	{
		foreach (GameObject o in m_ClickMeObjects)
		{
			UIGlobal.setActiveSafe(o, bEnable);
		}
	}
}
