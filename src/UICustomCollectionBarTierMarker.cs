/*
 * Holds the amount label and bar texture that the map popup fills for each tier marker.
 */
using UnityEngine;

public class UICustomCollectionBarTierMarker : MonoBehaviour 
{
	public UILabel m_AmountLabel;
    public UITexture m_BarTexture;

}
