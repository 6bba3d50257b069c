/*
 * On click, this loads the active event's map info popup prefab and shows it on the map. It
 * expects an event to be active at that point.
 */
using UnityEngine;

public class UIDailyChallengeEventMapButton : MonoBehaviour {
	public void OnButtonClicked() {
		DailyChallengeEvent dce = DailyChallengeEventManager.instance.m_ActiveEvent;
		GameObject popup = Prefabber.LoadGameObject(dce.m_sMapInfoPopupPrefab);
		if (popup != null) {
			Map.Get.showPopup(popup, false, string.Empty, true);
		}
	}
}
