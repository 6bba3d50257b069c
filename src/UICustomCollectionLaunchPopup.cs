using UnityEngine;

public class UICustomCollectionLaunchPopup : MonoBehaviour
{
    public UILabel m_QuantizedDescription;


    void OnEnable()
    {
        if ( m_QuantizedDescription != null )
        {
            GameEvent gameEvent = GameEventManager.get.activeEvent;
            if ( gameEvent != null )
            {
                if ( gameEvent.m_CustomCollection != null )
                {
                    CustomCollectionInfo tierData = gameEvent.m_CustomCollection.GetActiveTierData();
                    // The label's own text is the localization key, so after the first enable it
                    // holds the formatted text rather than the key.
                    m_QuantizedDescription.text = UIGlobal.Localize( m_QuantizedDescription.text, tierData.requiredCollectibleAmount );
                }
            }
        }
    }
}
