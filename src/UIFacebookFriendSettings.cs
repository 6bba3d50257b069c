using System;
using UnityEngine;

/// <summary>
/// The list for choosing a friend's photo: a button per Facebook friend (m_FriendButtonPrefab under
/// m_FriendsRoot, the friend's first name on its label) raises UIFriendChooseEvent with that friend;
/// its exit or back button calls ExitCallback, which its opener sets.
/// </summary>
public class UIFacebookFriendSettings : MonoBehaviour
{
	public const string FRIEND_CHOSEN_COMMAND = "friend_chosen";

	public GameObject m_FriendButtonPrefab;
	public Transform m_FriendsRoot;
	public Vector3 m_FriendButtonSpacing = new Vector3(0, -80, 0);

	public Action ExitCallback;

	private ZEventBank m_EventBank;

	void Start()
	{
		int nIndex = 0;
		foreach (zUser friend in zFriendFlixFriendDataManager.instance.friends)
		{
			GameObject button = Prefabber.Build(m_FriendButtonPrefab, m_FriendsRoot, true, true);
			button.name = "Friend" + nIndex;
			button.transform.localPosition = m_FriendButtonSpacing * nIndex++;
			UIButtonZ buttonZ = button.GetComponent<UIButtonZ>();
			buttonZ.m_ClickCommand = FRIEND_CHOSEN_COMMAND;
			buttonZ.m_StringData = friend.getString(zUser.data.FacebookId);
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = friend.getString(zUser.data.FirstName);
			}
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
		string cmd = e.buttonZ.m_ClickCommand;
		if (cmd == FRIEND_CHOSEN_COMMAND)
		{
			zUser friend = zFriendFlixFriendDataManager.instance.friends.Find(u => u.getString(zUser.data.FacebookId) == e.buttonZ.m_StringData);
			if (friend != null)
			{
				ZEventSystem.Raise(new UIFriendChooseEvent(friend));
			}
		}
		else if (cmd == "exit" || cmd == UIGlobal.BACKBUTTON_COMMAND)
		{
			if (ExitCallback != null)
			{
				ExitCallback();
			}
		}
	}
}
