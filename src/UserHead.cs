using UnityEngine;

/// <summary>
/// Makes the base head show a user: a user who chose a ready-made guest head gets that head's
/// gender and skin colours; a photo face stays on the base head.
/// </summary>
public class UserHead : MonoBehaviour
{
	public HeadBase m_HeadBase;

	void Awake()
	{
		if (m_HeadBase == null)
		{
			m_HeadBase = GetComponentInParent<HeadBase>();
		}
	}

	public void setup(zUser user)
	{
		if (m_HeadBase == null)
		{
			m_HeadBase = GetComponentInParent<HeadBase>();
		}
		m_HeadBase.m_User = user;

		HeadBase source = null;
		if (user != null && ChefGuestHeads.Get != null)
		{
			string sGuestHead = user.getString("GuestHeadName", string.Empty, UserDataStore.LocalAndServer);
			string sResource = string.IsNullOrEmpty(sGuestHead) ? null : ChefGuestHeads.Get.GetGuestHeadResource(sGuestHead);
			GameObject prefab = string.IsNullOrEmpty(sResource) ? null : Resources.Load<GameObject>(sResource);
			source = prefab != null ? prefab.GetComponent<HeadBase>() : null;
		}
		// A pooled head may have shown someone else: without a guest head it goes back to its own look.
		if (source == null && m_HeadBase.m_pPrefab != null)
		{
			source = m_HeadBase.m_pPrefab.GetComponent<HeadBase>();
		}
		if (source != null)
		{
			m_HeadBase.m_Type = source.m_Type;
			m_HeadBase.m_SkinColor = source.m_SkinColor;
			m_HeadBase.m_SkinOutlineColor = source.m_SkinOutlineColor;
		}
	}
}
