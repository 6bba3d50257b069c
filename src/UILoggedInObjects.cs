/*
 * Shows or hides configured objects based on login state and config flags. Each entry lists the
 * login states it appears in, plus config keys whose boolean value must match. An object is active
 * only if the current state is listed and every key matches. The check runs again on enable, after
 * a login operation, on logout and on connection status events, and when a callback is set while
 * the component is active. The optional callback fires after every pass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UILoggedInObjects : MonoBehaviour
{
	[Serializable]
	public class ConfigSet
	{
		public string m_Key;

		public bool m_IsSet;
	}

	[Serializable]
	public class LoggedInStateDependentObject
	{
		public GameObject m_GameObject;

		public List<LoggedInState> m_OnStates;

		public List<ConfigSet> m_ConfigStates;
	}

	public enum LoggedInState
	{
		LoggedOut = 0,
		LoggedInConnected = 1,
		LoggedInNotConnected = 2,
	}

	public delegate void UpdateCallback();

	public List<LoggedInStateDependentObject> m_StateDependentObjects;

	private UpdateCallback m_Callback;

	public void SetCallback(UpdateCallback callback)
	{
		m_Callback = callback;
		if (base.isActiveAndEnabled)
		{
			UpdateActive();
		}
	}

	private void OnEnable()
	{
		ZEventSystem.AddListener<CParseOperationEvent>(OnCParseOperationEvent);
		ZEventSystem.AddListener<LogoutEvent>(UpdateActive);
		ZEventSystem.AddListener<ConnectionStatusEvent>(UpdateActive);
		UpdateActive();
	}

	private void OnDisable()
	{
		ZEventSystem.RemoveListener<CParseOperationEvent>(OnCParseOperationEvent);
		ZEventSystem.RemoveListener<LogoutEvent>(UpdateActive);
		ZEventSystem.RemoveListener<ConnectionStatusEvent>(UpdateActive);
	}

	private void OnCParseOperationEvent(CParseOperationEvent e)
	{
		if (e.Operation == CParseWrapper.EOperation.Login)
		{
			UpdateActive(e);
		}
	}

	private void UpdateActive(ZGameEvent e = null)
	{
		bool isConnected = zCurrentUser.instance.isConnected;
		LoggedInState loggedInState = LoggedInState.LoggedOut;
		if (CParseWrapper.IsLoggedIn)
		{
			// A logged-in player with no connection maps to LoggedInNotConnected. A player who is
			// not logged in is LoggedOut whatever the connection status.
			loggedInState = ((!isConnected) ? LoggedInState.LoggedInNotConnected : LoggedInState.LoggedInConnected);
		}
		foreach (LoggedInStateDependentObject stateDependentObject in m_StateDependentObjects)
		{
			bool show = stateDependentObject.m_OnStates.Contains(loggedInState);
			if (show)
			{
				foreach (ConfigSet configState in stateDependentObject.m_ConfigStates)
				{
					// getValue defaults to false, so a key that is missing only matches an entry
					// whose m_IsSet is false.
					if (Config.getValue(configState.m_Key, false) != configState.m_IsSet)
					{
						show = false;
						break;
					}
				}
			}
			UIGlobal.setActiveSafe(stateDependentObject.m_GameObject, show);
		}
		if (m_Callback != null)
		{
			m_Callback();
		}
	}
}
