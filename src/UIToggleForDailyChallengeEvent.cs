/*
 * On enable, m_ObjectsToEnable are turned on and m_ObjectsToDisable off while an event is active,
 * and the reverse otherwise. When m_IgnoreIfGoldRewardUnlocked is set, a pending gold reward
 * counts as no active event.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIToggleForDailyChallengeEvent : MonoBehaviour {
	public List<GameObject> m_ObjectsToEnable;
	public List<GameObject> m_ObjectsToDisable;
	public bool m_IgnoreIfGoldRewardUnlocked;
	
	void OnEnable() {
		DailyChallengeEvent dce = DailyChallengeEventManager.instance.m_ActiveEvent;
		bool bActive = dce != null;
		if (bActive && m_IgnoreIfGoldRewardUnlocked && dce.m_bPendingGoldReward) {
			bActive = false;
		}
		
		foreach (GameObject go in m_ObjectsToEnable) {
			go.SetActive(bActive);
		}
		
		foreach (GameObject go in m_ObjectsToDisable) {
			go.SetActive(!bActive);
		}
	}
}
