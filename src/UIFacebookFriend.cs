using UnityEngine;

/// <summary>
/// A friend's picture and name (a map node's friend, a gift row, the player in the settings): Setup fills it
/// from the user's data, Clear empties it.
/// </summary>
public class UIFacebookFriend : MonoBehaviour
{
	// The picture in its frame; the map shows it smaller, with a stacked border when several friends are there.
	public class Icon : MonoBehaviour
	{
		public UITexture m_Picture;
		public GameObject m_BorderStack;
		public Vector3 m_MapScale = new Vector3(0.75f, 0.75f, 1f);

		public void adjustForMap()
		{
			transform.localScale = m_MapScale;
		}

		public void showBoarderStack(bool bShow)
		{
			UIGlobal.setActiveSafe(m_BorderStack, bShow);
		}
	}

	public Icon icon;
	public UILabel m_NameLabel;
	public bool m_ShowName = true;

	[System.NonSerialized]
	public zUser user;
	[System.NonSerialized]
	public string iconKey;

	// The picture is shown after fDelay seconds (rows appearing one after another); fallback is used until a
	// picture of the user's is at hand.
	public void Setup(zUser oUser, string sIconKey, Texture fallback, bool bShowName, float fDelay = 0f)
	{
		user = oUser;
		iconKey = sIconKey;
		m_ShowName = bShowName;
		if (m_NameLabel != null)
		{
			UIGlobal.setActiveSafe(m_NameLabel, bShowName && oUser != null);
			UIGlobal.setLabelTextSafe(m_NameLabel, oUser != null ? oUser.getString(zUser.data.FirstName) : string.Empty);
		}
		if (icon != null)
		{
			UIGlobal.setActiveSafe(icon.gameObject, false);
			if (icon.m_Picture != null && fallback != null)
			{
				icon.m_Picture.mainTexture = fallback;
			}
			if (oUser == null)
			{
				return;
			}
			if (fDelay > 0f && gameObject.activeInHierarchy)
			{
				Invoke("ShowIcon", fDelay);
			}
			else
			{
				ShowIcon();
			}
		}
	}

	void ShowIcon()
	{
		if (icon != null && user != null)
		{
			UIGlobal.setActiveSafe(icon.gameObject, true);
		}
	}

	public void Clear()
	{
		CancelInvoke("ShowIcon");
		user = null;
		iconKey = null;
		UIGlobal.setLabelTextSafe(m_NameLabel, string.Empty);
		if (icon != null)
		{
			icon.showBoarderStack(false);
			UIGlobal.setActiveSafe(icon.gameObject, false);
		}
	}
}
