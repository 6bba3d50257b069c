using UnityEngine;

public class UICustomCollectionLaunchPopup : MonoBehaviour
{
    public UILabel m_QuantizedDescription;
    private string m_DescriptionKey;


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
                    // The label's own text is the localization key, so it is kept before the
                    // first enable replaces it with the formatted text.
                    if ( m_DescriptionKey == null )
                        m_DescriptionKey = m_QuantizedDescription.text;
                    if ( tierData != null )
                        m_QuantizedDescription.text = UIGlobal.Localize( m_DescriptionKey, tierData.requiredCollectibleAmount );
                }
            }
        }
    }
}
