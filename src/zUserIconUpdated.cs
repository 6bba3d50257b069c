/*
 * Game event that carries a user and an icon key, both set by its constructor.
 */
using UnityEngine;

// -------------------------------------------------------------------------
public class zUserIconUpdated : ZGameEvent
{
	public string m_IconKey;
	public zUser m_User;

	public zUserIconUpdated(zUser user, string sIconKey)
	{
		m_IconKey = sIconKey;
		m_User = user;
	}
}
