using UnityEngine;

public class PuzzlePieceSelectedAnimationSwitcher : MonoBehaviour
{
	Animator m_animator;
	
	bool? m_bSelected = null;	// Selection sequence.
	bool m_bTriggered = false;	// Used to detect Launch Sequence.
	
	// -----------------------------------------------------------------------------
	void OnEnable() 
	{
		m_animator = gameObject.GetComponent<Animator>();
		
		// Sets the idle state on each enable; a triggered piece comes back selected.
		PieceSelected(false);
	}

	// Called externally via SendMessage("Selected"...)
	// -------------------------------------------------------------------------
	void PieceSelected(bool bSelected)
	{
		// Restore selection flag if it was triggered.
		bSelected = bSelected || m_bTriggered;

		if (m_bSelected.HasValue && m_bSelected.Value == bSelected)
		{
			return;
		}

		m_bSelected = bSelected;

		// Parameter name must match the Animator controller's bool exactly.
		m_animator.SetBool("Selected", bSelected);
	}

	// Called externally via SendMessage("Triggered"...)
	// -------------------------------------------------------------------------
	void PieceTriggered()
	{
		m_bTriggered = true;
	}
}
