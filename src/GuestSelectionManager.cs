/*
 * Lets code reach the label that shows the guest selection menu's heading.
 */
using UnityEngine;

public class GuestSelectionManager : MonoBehaviour
{
    public UILabel m_GuestText;
}
