/*
 * Switches a reward marker on the map to an open or a closed look. The chosen State can spawn its
 * effect prefab under this transform, then activates its enable list and deactivates its disable
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomLevelMapReward : MonoBehaviour
{
    public string rewardID;
    public string treasurePrefab;

    public State m_openState;
    public State m_closedState;

	[Serializable]
	public class State
	{
		public GameObject m_fx;
		public List<GameObject> m_enable;
		public List<GameObject> m_disable;
	};

	public void SetOpen(bool bLocked)
	{
		EnableState(m_openState, bLocked);
	}

	public void SetClosed(bool bUnlock)
	{
		EnableState(m_closedState, bUnlock);
	}

	private void EnableState(State s, bool bEnable)
	{
		// A false flag does nothing, so neither call can undo a state.
		if (bEnable)
		{
			if(s.m_fx)
			{	
				Prefabber.Build(s.m_fx, transform, true, false);
			}
			foreach (GameObject go in s.m_enable)
				go.SetActive(true);
			foreach (GameObject go in s.m_disable)
				go.SetActive(false);
		}
	}
}
