/*
 * At Start, each set's object is shown in the matching game state and hidden otherwise, or the
 * reverse when m_Disable is true. For example, with m_Disable true the object is hidden only in
 * that state.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableForGameState : MonoBehaviour {
	[System.Serializable]
	public class StateSet {
		public GameObject m_GameObject;
		public Game.eStates m_State;
		public bool m_Disable;
	}
	
	[SerializeField]
	private List<StateSet> m_Sets;
	
	void Start() {
		foreach (StateSet set in m_Sets) {
			bool bInState = Game.Get.gameState == set.m_State;
			UIGlobal.setActiveSafe(set.m_GameObject, bInState ? !set.m_Disable : set.m_Disable);
		}
	}
}
