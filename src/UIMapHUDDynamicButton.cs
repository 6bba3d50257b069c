/*
 * Map HUD button component that stores a location preference string.
 */
using UnityEngine;

public class UIMapHUDDynamicButton : MonoBehaviour
{
    public string m_LocationPreference;
}
