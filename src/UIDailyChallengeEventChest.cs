/*
 * Shows a reward chest as locked or unlocked. SetupChest stores the two textures it is given,
 * assigns each to its UITexture, and activates only the widget that matches bUnlocked.
 */
using UnityEngine;

public class UIDailyChallengeEventChest : MonoBehaviour {
	[System.Serializable]
	public class ChestSettings {
		public GameObject m_ChestTransform;
		public GameObject m_ChestPrefab;
		
		public Texture m_LockedTextureReplacement;
		public Texture m_UnlockedTextureReplacement;
	}
	
	public UITexture m_LockedTexture;
	public UITexture m_UnlockedTexture;
	
	private ChestSettings m_chestSettings = new ChestSettings();
	
	public void SetupChest(bool bUnlocked, Texture lockedTexture, Texture unlockedTexture) {
		m_chestSettings.m_LockedTextureReplacement = lockedTexture;
		m_chestSettings.m_UnlockedTextureReplacement = unlockedTexture;
		
		m_LockedTexture.gameObject.SetActive(!bUnlocked);
		m_LockedTexture.mainTexture = m_chestSettings.m_LockedTextureReplacement;
		
		m_UnlockedTexture.gameObject.SetActive(bUnlocked);
		m_UnlockedTexture.mainTexture = m_chestSettings.m_UnlockedTextureReplacement;
	}
}
