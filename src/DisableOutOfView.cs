/*
 * The listed objects are active only while this object sits within the puzzle view's bounds around
 * the puzzle's world position. The check runs every frame and is skipped while there is no puzzle
 * or board entry is active. OnEnable hides the objects and checks once straight away.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableOutOfView : MonoBehaviour {
	public List<GameObject> m_Objects;
	
	private bool m_bInView;
	
	void OnEnable() {
		m_bInView = false;
		SetObjectsActive(m_bInView);
		
		Update();
	}
	
	void Update() {
		Puzzle puzzle = Puzzle.get;
		if (puzzle == null || puzzle.boardEntryActive) {
			return;
		}
		
		PuzzleView view = puzzle.puzzleView;
		Vector2 halfView = view.crViewSize.asVector * 0.25f * puzzle.fPuzzleScale;
		Vector3 offset = gameObject.transform.position - puzzle.vPuzzleWorld;
		
		// Entering the view needs the tighter margin, while staying in view allows the wider one.
		// For example, an offset of halfView.x + 0.03 keeps shown objects on but does not show
		// hidden ones.
		float fMargin = m_bInView ? 0.05f : 0.01f;
		
		bool bInView = Mathf.Abs(offset.x) <= halfView.x + fMargin && Mathf.Abs(offset.y) <= halfView.y + fMargin;
		if (bInView != m_bInView) {
			m_bInView = bInView;
			SetObjectsActive(m_bInView);
		}
	}
	
	private void SetObjectsActive(bool bActive) {
		foreach (GameObject go in m_Objects) {
			go.SetActive(bActive);
		}
	}
}
