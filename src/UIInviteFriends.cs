using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The invite popup of a custom app request: it shows the request's title and message, sends it to the
/// ticked friends ("send") and closes itself when done or cancelled, which the request waits for.
/// </summary>
public class UIInviteFriends : MonoBehaviour
{
	public UILabel m_TitleLabel;
	public UILabel m_MessageLabel;
	// The rows to pick from; a row is ticked through its UIToggle.
	public List<UIFacebookFriend> m_Friends = new List<UIFacebookFriend>();

	private CustomAppRequest m_Request;
	private ZEventBank m_EventBank;
	private bool m_bSending;

	public void SetupCustom(CustomAppRequest request)
	{
		m_Request = request;
		UIGlobal.setLabelTextSafe(m_TitleLabel, UIGlobal.Localize(request.title));
		UIGlobal.setLabelTextSafe(m_MessageLabel, UIGlobal.Localize(request.msg));
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent));
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnUIMessageEvent(UIMessageEvent e)
	{
		switch (e.buttonZ.m_ClickCommand)
		{
			case "send":
				if (m_Request != null && !m_bSending)
				{
					m_bSending = true;
					m_Request.SendRequest(SelectedFriendIds(), (bSuccess, nCount, sError) => Close());
				}
				break;
			case "cancel":
			case UIGlobal.BACKBUTTON_COMMAND:
				Close();
				break;
		}
	}

	List<string> SelectedFriendIds()
	{
		List<string> ids = new List<string>();
		foreach (UIFacebookFriend friend in m_Friends)
		{
			if (friend == null || friend.user == null)
			{
				continue;
			}
			UIToggle toggle = friend.GetComponentInChildren<UIToggle>();
			if (m_Request.allFriends || (toggle != null && toggle.value))
			{
				ids.Add(friend.user.getString(zUser.data.FacebookId));
			}
		}
		return ids;
	}

	void Close()
	{
		if (this == null)
		{
			return;
		}
		UIDialog dialog = NGUITools.FindInParents<UIDialog>(gameObject);
		GameObject root = dialog != null ? dialog.gameObject : gameObject;
		if (UIGlobal.instance != null && UIGlobal.instance.topPopup() == root)
		{
			PuzzleSharingManager.HidePopup();
		}
		else
		{
			Destroy(root);
		}
	}
}
