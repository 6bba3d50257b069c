using UnityEngine;

/// <summary>
/// Map button for the collection: shows collected over total for the current tier range and opens
/// the info popup.
/// </summary>
public class UICustomCollectionMapButton : MonoBehaviour
{
    public GameObject m_InfoPopup;
    public Transform  m_CollectMarker;
    public UILabel    m_AmountCollected;
    public string     m_Sound;
	public UIMeterLimiter m_MeterFill = null;

    private ZEventBank m_EventBank;
    private bool       m_bTextInitialized = false;

    void OnClick()
    {
        if ( !string.IsNullOrEmpty( m_Sound ) )
        {
            zAudioController.Play( m_Sound );
        }

        if( Map.Get )
        {
            Map.Get.showPopup( m_InfoPopup );
        }
    }


    void OnEnable()
    {
        // The bank is rebuilt on each enable and emptied on disable, so listeners exist only while
        // the button is active.
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<CollectionProgressUpdatedEvent>(OnCollectionProgressUpdatedEvent),
			ZEventBank.Listener<GameEventStateUpdatedEvent>( e=> { SetAmountTextFromUpdatedValues(); } )
            );

        SetAmountTextFromUpdatedValues();
    }

    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void OnCollectionProgressUpdatedEvent( CollectionProgressUpdatedEvent e )
    {
        SetAmountText( e.collected, e.total );

		//called on collecting collectible, update meter when it happens
		GameEvent activeEvent = GameEventManager.get.activeEvent;
        if ( activeEvent != null )
        {
			if ( activeEvent.m_CustomCollection != null && m_MeterFill != null)
			{
				int collected = 0;
				int total = 0;

				activeEvent.m_CustomCollection.GetTotalCollectedAndCollectionItemsUpToTier( ref collected, ref total );
				// A total of zero gives NaN or infinity, which goes straight to fillAmount.
				m_MeterFill.fillAmount = (float)collected/(float)total;
			}
		}
    }

    /// <summary>
    /// Start runs after the first OnEnable, so text set there survives; the label is hidden only
    /// when no event data was found.
    /// </summary>
    void Start()
    {
        // The map button can exist in the scene well before we are actually ready to populate
        // the collected amount text label.  We should have already been initialized through
        // the built-in event updates.
        if (m_bTextInitialized == false)
        {
            m_AmountCollected.gameObject.SetActive(false);
        }
    }


    // This grabs the latest collected and total values, calls through to
    // SetAmountText( int, int ) to update the text and then updates the bar value.
	public void SetAmountTextFromUpdatedValues()
    {
        GameEvent gameEvent = GameEventManager.get.activeEvent;
        if ( gameEvent != null )
        {
            if ( gameEvent.m_CustomCollection != null )
            {
                int collected = 0;
                int total = 0;

                gameEvent.m_CustomCollection.GetTotalCollectedAndCollectionItemsUpToTier( ref collected, ref total );

                SetAmountText( collected, total );

                //also set bar
                if ( m_MeterFill != null )
                {
                    m_MeterFill.fillAmount = (float)collected/(float)total;
                }
            }
        }
    }

    // Initializes the text.  Also, sets a 
    // module-level flag m_bTextInitialized to prevent the button from 
    // being shut off as default behavior on Start().
	public void SetAmountText( int amount, int required )
    {
        if ( m_AmountCollected != null )
        {
            // The "{0}" format uses only the amount; required is passed but does not appear.
            m_AmountCollected.text = UIGlobal.Localize( "{0}", amount, required );
            m_AmountCollected.gameObject.SetActive( true );
            m_bTextInitialized = true;
        }
    }
}
