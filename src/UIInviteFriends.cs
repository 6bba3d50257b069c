using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The invite popup of a custom app request: it shows the request's title and message and a row per
/// friend, sends it to the ticked friends ("send"), tells the request how many it reached, and closes
/// itself when done or cancelled, which the request waits for.
/// </summary>
public class UIInviteFriends : MonoBehaviour
{
	public UILabel m_TitleLabel;
	public UILabel m_MessageLabel;
	// The rows to pick from, one per friend built from m_FriendPrefab under m_FriendGrid, m_RowSpacing
	// apart; a row is ticked through its UIToggle.
	public List<UIFacebookFriend> m_Friends = new List<UIFacebookFriend>();
	public UIFacebookFriend m_FriendPrefab;
	public Transform m_FriendGrid;
	public float m_RowSpacing = 80f;

	private CustomAppRequest m_Request;
	private ZEventBank m_EventBank;
	private bool m_bSending;

	public void SetupCustom(CustomAppRequest request)
	{
		m_Request = request;
		UIGlobal.setLabelTextSafe(m_TitleLabel, UIGlobal.Localize(request.title));
		UIGlobal.setLabelTextSafe(m_MessageLabel, UIGlobal.Localize(request.msg));
		foreach (zUser friend in zFriendFlixFriendDataManager.instance.friends)
		{
			GameObject row = NGUITools.AddChild(m_FriendGrid.gameObject, m_FriendPrefab.gameObject);
			row.name = friend.getString(zUser.data.FirstName);
			row.transform.localPosition = new Vector3(0f, -m_RowSpacing * m_Friends.Count, 0f);
			UIFacebookFriend friendRow = row.GetComponent<UIFacebookFriend>();
			friendRow.Setup(friend, zUser.data.FacebookIcon.ToString(), null, true);
			m_Friends.Add(friendRow);
		}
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
					m_Request.SendRequest(SelectedFriendIds(), (bSuccess, nCount, sError) =>
					{
						if (m_Request.callback != null)
						{
							m_Request.callback(bSuccess ? nCount : 0, m_Request);
						}
						Close();
					});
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
