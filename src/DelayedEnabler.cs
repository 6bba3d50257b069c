/*
 * After m_DelaySeconds from Start, this activates each non-null listed object and, if m_Reanchor
 * is set, forces a UIAnchor on this object to update.
 */
using UnityEngine;
using System.Collections;

public class DelayedEnabler : MonoBehaviour {
	public bool m_Reanchor;
	public float m_DelaySeconds;
	public GameObject[] m_DelayedEnableObjects;
	
	void Start() {
		StartCoroutine(crEnableDelayed());
	}
	
	private IEnumerator crEnableDelayed() {
		yield return new WaitForSeconds(m_DelaySeconds);
		
		foreach (GameObject go in m_DelayedEnableObjects) {
			if (go != null) {
				go.SetActive(true);
			}
		}
		
		if (m_Reanchor) {
			UIAnchor anchor = GetComponent<UIAnchor>();
			if (anchor != null) {
				anchor.ForceUpdate();
			}
		}
	}
}
