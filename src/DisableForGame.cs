/*
 * At Start, each listed object is deactivated, but only when a Game instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableForGame : MonoBehaviour {
	public List<GameObject> m_DisableList;
	
	void Start() {
		if (Game.Get == null) {
			return;
		}
		
		foreach (GameObject go in m_DisableList) {
			if (go != null) {
				go.SetActive(false);
			}
		}
	}
}
