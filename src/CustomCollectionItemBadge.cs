using UnityEngine;
using System.Collections;

// This badge goes on the end of our moving 'prefab' of the CustomCollectible that the player collected on the packed goal pieces
public class CustomCollectionItemBadge : MonoBehaviour 
{
	public Animation collectedAnimationComponent;
	public GameObject beforeCollectedGroupToggle;
	public GameObject afterCollectedGroupToggle;
	public UILabel countLabel;

	private PuzzlePiece puzzlePiece;
	private string itemID;
	int value = 1;
	ZEventBank eventBank;

	/// <summary>
	/// Listeners are made in Start, so a piece destroyed before this badge's Start is never seen.
	/// </summary>
	void Start ()
	{
		eventBank = new ZEventBank( 
			ZEventBank.Listener<PuzzlePieceDestroyed>(OnPuzzlePieceDestroyed),
			ZEventBank.Listener<PuzzlePieceReplaced>(OnPuzzlePieceReplaced)
			);

		// start with the "before collected" group enabled and "After collected" Hidden
		if (beforeCollectedGroupToggle != null)
			beforeCollectedGroupToggle.SetActive( true );
		if (afterCollectedGroupToggle != null)
			afterCollectedGroupToggle.SetActive( false );
	}

	void OnDestroy()
	{
		RemoveEvents();
	}

	void RemoveEvents()
	{
		if ( eventBank != null ) {
			eventBank.RemoveAll();
		}
	}

	// setup this Badge for the provided PuzzlePiece
	public void SetupBadge(PuzzlePiece puzzlePiece, string itemID, int value)
	{
		this.puzzlePiece = puzzlePiece;
		this.itemID = itemID;
		this.value = value;

		countLabel.text = value.ToString();
	}

	private void OnPuzzlePieceDestroyed( PuzzlePieceDestroyed e )
	{
		// Both destroy and replace start the collect sequence for the piece this badge was set up
		// on; burned pieces never collect.
		if ( e.pp == puzzlePiece )
		{
			// Only care about pieces that didn't burn
			if ( e.type != PuzzlePieceDestroyed.types.burned && 
				 GameEventManager.get.activeEvent != null &&
				 GameEventManager.get.activeEvent.m_CustomCollection != null)
			{
				StartCoroutine( crCollectSequence() );
			}
		}
	}

	private void OnPuzzlePieceReplaced( PuzzlePieceReplaced e )
	{
		if ( e.pp == puzzlePiece )
		{
			if ( GameEventManager.get.activeEvent != null &&
				GameEventManager.get.activeEvent.m_CustomCollection != null )
			{
				StartCoroutine( crCollectSequence() );
			}
		}
	}

	/// <summary>
	/// Runs once per badge: event listeners are removed first so a later destroy or replace of the
	/// same piece cannot start a second sequence and report the item twice.
	/// </summary>
	IEnumerator crCollectSequence()
	{
		RemoveEvents();

		// Report collected
		GameEventManager.get.activeEvent.m_CustomCollection.ReportPuzzleCollected( itemID, value );

        // adjust the render queue to make sure the 3d material doesnt clip against the UI and Grid pieces on viewport flicking
        MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();
        if(renderer)
            renderer.material.renderQueue = 4000;

		// Reparent ourself to the puzzle piece's parent
		transform.SetParent( puzzlePiece.transform.parent, true );
		// Cleared after reparenting so the badge no longer follows the piece, which is being
		// removed from the grid.
		puzzlePiece = null;

		// Set the Z of us to be at 0.5f
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, 0.5f );

		// Change the sprite to transparent badge
        if (beforeCollectedGroupToggle != null)
            beforeCollectedGroupToggle.SetActive(false);
        if (afterCollectedGroupToggle != null)
            afterCollectedGroupToggle.SetActive(true);

		// Play animation
		if ( collectedAnimationComponent != null )
		{
			zAudioController.Play( "LockedPieceComplete");
			collectedAnimationComponent.Play( "CustomCollectionBadgePopAnim" );

			// The flight to the HUD waits until the pop animation has finished.
			while( collectedAnimationComponent.isPlaying )
			{
				yield return null;
			}
		}

        // Animate to Target
        if ( UIGameHUD.get != null )
        {
            // A copy is left at the old spot with both groups hidden and their references cleared,
            // covering the first frame of the flight before it is destroyed.
            CustomCollectionItemBadge goNoFlicker = Instantiate(this);
            goNoFlicker.transform.SetParent(gameObject.transform.parent);
            goNoFlicker.transform.localScale = gameObject.transform.localScale;
            goNoFlicker.transform.localPosition = gameObject.transform.localPosition;
            goNoFlicker.transform.localRotation = gameObject.transform.localRotation;
            UIGlobal.setActiveSafe(goNoFlicker.beforeCollectedGroupToggle, false);
            UIGlobal.setActiveSafe(goNoFlicker.afterCollectedGroupToggle, false);
            goNoFlicker.beforeCollectedGroupToggle = null;
            goNoFlicker.afterCollectedGroupToggle = null;
            
            // Wait a frame to give the author an opportunity to record the original position for display on return.
            yield return null;

            // This badge itself is the animated prop; the completion handler matches on
            // gameObject, so the prop passed here must stay this object.
            ZEventSystem.Raise( new AnimateToTargetEvent( gameObject, transform, UIGameHUD.get.m_CustomCollectionAnimTarget, UIGlobal.instance.m_PrimaryUIPanel.transform, AnimateToTargetEvent.eAnimType.CustomCollection_BadgeCollect));
            // Listening is added only after raising, and the prior RemoveEvents means this is the
            // only listener left in the bank.
            eventBank.Add( 
                ZEventBank.Listener<AnimateToTargetCompleteEvent>(OnAnimateToTargetCompleteEvent)
               );

            // Wait one frame to ensure we don't get the complete event before the animation started
            yield return null;

            goNoFlicker.gameObject.SetActive( false );
            Destroy( goNoFlicker.gameObject );
        }
	}

    /// <summary>
    /// The HUD count rises by value only when the flight lands, so the counter and the arrival stay
    /// in step.
    /// </summary>
    void OnAnimateToTargetCompleteEvent( AnimateToTargetCompleteEvent e )
    {
        if (e.prop == gameObject)
        {
            if ( UIGameHUD.get != null )
            {
                UIGameHUD.get.IncCustomCollectionCount( value );
            }

            ZDestroy.Destroy( this.gameObject );
        }
    }
}
