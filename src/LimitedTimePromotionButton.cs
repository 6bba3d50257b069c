/*
 * Holds a promotion identifier and the button object that goes with it; defines no behaviour.
 */
using UnityEngine;

public class LimitedTimePromotionButton : MonoBehaviour {
    public string m_PromotionIdentifier;
    public GameObject m_Button;
}
