/*
 * Switches a pot between an idle look and a selected look. It plays one of two named clips and
 * swaps the matching effect objects. After a trigger, deselection is treated as selection, and a
 * repeated unchanged state is ignored.
 */
using UnityEngine;

// -----------------------------------------------------------------------------
public class BoilingPot : MonoBehaviour 
{
	public string m_Idle;
	public string m_SelectedAnim;
	public GameObject fxIdle;
	public GameObject fxActive;

	/// <summary>
	/// Null until the first PieceSelected call, so the first message always applies its state.
	/// </summary>
	private bool? m_bSelected;
	private bool m_bTriggered;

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

		if (bSelected == true)
		{
			GetComponent<Animation>().Play(m_SelectedAnim);
		}
		else
		{
			GetComponent<Animation>().Play(m_Idle);
		}

		fxActive.SetActive(bSelected);
		fxIdle.SetActive(!bSelected);
	}

	// Called externally via SendMessage("Triggered"...)
	// -------------------------------------------------------------------------
	void PieceTriggered()
	{
		// Nothing in this class clears this flag, so the pot stays selected from here on.
		m_bTriggered = true;
	}
}
