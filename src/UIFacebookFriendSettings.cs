using System;
using UnityEngine;

/// <summary>
/// The list for choosing a friend's photo: its exit or back button calls ExitCallback, which its opener sets.
/// </summary>
public class UIFacebookFriendSettings : MonoBehaviour
{
	public Action ExitCallback;

	private ZEventBank m_EventBank;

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
		if (cmd == "exit" || cmd == UIGlobal.BACKBUTTON_COMMAND)
		{
			if (ExitCallback != null)
			{
				ExitCallback();
			}
		}
	}
}
