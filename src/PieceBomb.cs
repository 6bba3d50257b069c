/*
 * Drives a bomb piece's visuals. SetupPieceBomb moves the to-go box's marker children onto this
 * bomb and reparents it under its piece's procedural animation layer. It also records the source
 * piece's unique prefab type. Selection messages start or stop the selected animation. Once
 * PieceWillBeDestroyed runs, the animation is forced on and later selection messages are ignored.
 */
using UnityEngine;

// -----------------------------------------------------------------------------
public class PieceBomb : MonoBehaviour 
{
    public Transform m_SpecificCloneAttach;
	public Transform m_DisplayPuzzlePieceMarker;

	public GameObject m_ZapFXPrefab;
	public GameObject m_DetonateFXPrefab;

	public Animation m_SelectedAnim;

	
	
	public float m_InitialDelay = 1.0f;
	public float m_PieceToPieceDelay = 0.1f;
	public float m_ZapTransitTime = 0.5f;
	public float m_PostZapDelay = 0.5f;
	public float m_ZappedPieceScale = 1.15f;
	public float m_ZappedPieceFloatAnimScale = 2.0f;

	public float m_CollectTransitTime = 0.5f;
	public float m_PreDetonateDelay = 0.5f;
	public float m_PostDetonateDelay = 0.5f;

	/// <summary>
	/// Stays Invalid unless the source piece's prefab resolves to a unique type in SetupPieceBomb.
	/// </summary>
	CommonLevelSetRes.ePrefabTypes m_eDestroyType = CommonLevelSetRes.ePrefabTypes.Invalid;
	
	/// <summary>
	/// Set once by PieceWillBeDestroyed and never cleared here, so it blocks every later deselect.
	/// </summary>
	bool m_bWillBeDestroyed = false;


	// -------------------------------------------------------------------------
	void Start()
	{
	}

	public CommonLevelSetRes.ePrefabTypes GetDestroyType() { return (m_eDestroyType); }

	// -------------------------------------------------------------------------
	public void SetupPieceBomb(PuzzlePiece pFromToGoBoxPuzzlePiece, ToGoBox pFromToGoBox)
	{
		// -----------------------------------------
		// Setup the Puzzle piece display marker.
		if (m_DisplayPuzzlePieceMarker != null &&
            pFromToGoBox.m_DisplayPuzzlePieceMarker != null)
		{
			int numPieces = pFromToGoBox.m_DisplayPuzzlePieceMarker.childCount;
			// The count is read up front because each reparent shrinks the source's child list.
			for (int i = 0; i < numPieces; ++i)
			{
				// Index 0 each pass, since moving the first child shifts the rest down. With three
				// children, three passes each take the current first, leaving none behind.
				Transform child = pFromToGoBox.m_DisplayPuzzlePieceMarker.GetChild(0);
				// Passing false keeps each marker's local position, rotation and scale relative to
				// its new parent.
				child.SetParent( m_DisplayPuzzlePieceMarker, false );
			}
		}
		
		
		// -----------------------------------------
		// Attach Effect to Animation layer on Puzzle Piece Prefab tree.
		PuzzlePieceMod puzzlePieceMod = gameObject.GetComponent<PuzzlePieceMod>();
		if (puzzlePieceMod != null)
		{
			PuzzlePiece pPuzzlePiece = puzzlePieceMod.getPuzzlePiece;
			if (pPuzzlePiece != null)
			{
				Animation animLayer = pPuzzlePiece.GetAnimLayer(eAnimLayer.eProcedural_Animations);
				if (animLayer != null)
				{
					// Passing false keeps this object's local offset, so it follows the layer's
					// procedural animation.
					gameObject.transform.SetParent( animLayer.gameObject.transform, false );
				}
			}
		}

		
		
		// -----------------------------------------
		// Store Destruct Type when PB is created.
		CommonLevelSetRes.ePrefabTypes eType;
		bool bIsUnique = Game.Get.levelSetPrefabs.TryGetUniquePrefabType( pFromToGoBoxPuzzlePiece.prefab, out eType);
		if( true == bIsUnique )
		{
			m_eDestroyType = eType;
		}
	}
	
	// Called externally via SendMessage("Selected"...)
	// -------------------------------------------------------------------------
	void PieceSelected(bool bSelected)
	{
		// Ignore 'De-selected' message while destroying comes to pass.
		if (m_bWillBeDestroyed == false)
		{
			// While the flag is false, both select and deselect pass through unchanged.
			ActivateEffects(bSelected);
		}
	}

	
	// Called externally via SendMessage("WillBeDestroyed"...)
	// -------------------------------------------------------------------------
	void PieceWillBeDestroyed()
	{
		m_bWillBeDestroyed = true;
        // Plays even if a deselect arrives in the same frame, because PieceSelected now ignores
        // it.
        ActivateEffects(true);
	}

	

	// -------------------------------------------------------------------------
	public void ActivateEffects(bool bEnable)
	{
		if (bEnable)
		{
			m_SelectedAnim.Play();
		}
		else
		{
			m_SelectedAnim.Stop();
			AIUtils.ResetLocal( m_SelectedAnim.transform );
		}
	}
}
