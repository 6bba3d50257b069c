/*
 * Fills a map popup from the manager's active event. It shows either the challenge progress and
 * objective or a waiting message, enables the collect button while any reward is pending, and
 * picks a chest layout that matches the event's challenge count. OnEnable creates a chest under
 * each slot. A regular collect refreshes with SetupUI(false), which reuses each slot's first child
 * instead of adding another chest. A gold collect closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDailyChallengeEventMapInfoPopup : MonoBehaviour {
	[System.Serializable]
	public class ChestLayoutInfo {
		public GameObject m_LayoutRoot;
		public int m_ChestAmount;
		public List<UIDailyChallengeEventChest.ChestSettings> m_RewardChests;
	}
	
	private ChestLayoutInfo m_activeLayout;
	
	public UILabel m_currentTierProgress;
	public UILabel m_currentTierObjective;
	public UIButton m_collectButton;
	
	public List<ChestLayoutInfo> m_Layouts = new List<ChestLayoutInfo>();
	
	void OnEnable() {
		SetupUI(true);
	}
	
	/** Fill in progress, collect state and chests for the active event */
	private void SetupUI(bool bCreateChests) {
		DailyChallengeEvent dce = DailyChallengeEventManager.instance.m_ActiveEvent;
		if (dce == null) {
			return;
		}
		
		m_currentTierProgress.text = string.Empty;
		m_currentTierObjective.text = string.Empty;
		
		if (dce.m_bPendingNextChallengeWhenDateValid) {
			m_currentTierProgress.text = "[PH] Waiting on next challenge to unlock";
		}
		else {
			DailyChallenge challenge = dce.GetCurrentChallenge();
			if (challenge != null) {
				m_currentTierProgress.text = challenge.m_dCurrentAmount.ToString() + " / " + challenge.m_dRequiredAmount.ToString();
				m_currentTierObjective.text = challenge.m_sObjectiveString;
			}
		}
		
		m_collectButton.isEnabled = dce.m_bPendingReward || dce.m_bPendingGoldReward;
		
		// Every layout is hidden first. The last one whose m_ChestAmount equals the challenge
		// count becomes active; for example, 5 challenges pick the layout with m_ChestAmount 5.
		foreach (ChestLayoutInfo layout in m_Layouts) {
			layout.m_LayoutRoot.SetActive(false);
			if (dce.GetChallengeCount() == layout.m_ChestAmount) {
				m_activeLayout = layout;
			}
		}
		
		if (m_activeLayout == null) {
			return;
		}
		
		m_activeLayout.m_LayoutRoot.SetActive(true);
		
		for (int i = 0; i < m_activeLayout.m_RewardChests.Count; ++i) {
			UIDailyChallengeEventChest.ChestSettings settings = m_activeLayout.m_RewardChests[i];
			
			GameObject chestObject;
			if (bCreateChests) {
				chestObject = NGUITools.AddChild(settings.m_ChestTransform, settings.m_ChestPrefab);
			}
			else {
				chestObject = settings.m_ChestTransform.transform.GetChild(0).gameObject;
			}
			
			UIDailyChallengeEventChest chest = chestObject.GetComponent<UIDailyChallengeEventChest>();
			// Chests below the current challenge index are unlocked. For example, an index of 2
			// unlocks chests 0 and 1.
			bool bUnlocked = i < dce.GetChallengeIndex();
			chest.SetupChest(bUnlocked, settings.m_LockedTextureReplacement, settings.m_UnlockedTextureReplacement);
		}
	}
	
	public void OnCollectButtonClicked() {
		DailyChallengeEvent dce = DailyChallengeEventManager.instance.m_ActiveEvent;
		if (dce == null) {
			return;
		}
		
		// A pending regular reward is collected before any gold reward, so each click collects
		// only one of them.
		if (dce.m_bPendingReward) {
			dce.CollectReward();
			SetupUI(false);
		}
		else if (dce.m_bPendingGoldReward) {
			dce.CollectGoldReward();
			Map.Get.destroyPopup(true, true);
		}
	}
}
