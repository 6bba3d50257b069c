/*
 * Shows a guest head selection menu and turns its button clicks into a
 * GuestSelectionFinishedEvent. ShowMenu builds the menu and subscribes to UI messages, and
 * HideMenu destroys it and unsubscribes. The click handler raises the result event but does not
 * hide the menu itself.
 */
using UnityEngine;

public class GuestSelection : MonoBehaviour
{
    public GameObject m_GuestSelectionPrefab;
    private GameObject m_guestSelectionObject;

    public void ShowMenu(CharacterType type)
    {
        m_guestSelectionObject = UIPrefabber.Build(m_GuestSelectionPrefab, null);
        ZEventSystem.AddListener<UIMessageEvent>(OnUIMessageEvent);

        GuestSelectionManager myManageer = m_guestSelectionObject.GetComponent<GuestSelectionManager>();
        if (myManageer != null && myManageer.m_GuestText != null)
        {
            // The heading is localized from a key built from the character type's string.
            myManageer.m_GuestText.text = Localization.Get("#Guest_Choose_Head_" + CharacterRes.GetCharacterStringFromType(type));
        }
    }

    public void HideMenu()
    {
        if (m_guestSelectionObject != null)
        {
            ZDestroy.Destroy(m_guestSelectionObject);
            m_guestSelectionObject = null;
        }

        ZEventSystem.RemoveListener<UIMessageEvent>(OnUIMessageEvent);
    }

    private void OnDestroy()
    {
        // If this is destroyed while the menu is still up, it reports a cancelled selection so
        // listeners still get a result.
        if (m_guestSelectionObject != null)
        {
            HideMenu();

            ZEventSystem.Raise(new GuestSelectionFinishedEvent(false));
        }
    }

    private void OnUIMessageEvent(UIMessageEvent e)
    {
        // Any other click command is ignored.
        switch (e.buttonZ.m_ClickCommand)
        {
            case "cancel":
            case "backbutton":
                {
                    ZEventSystem.Raise(new GuestSelectionFinishedEvent(false));
                    break;
                }
            case "head_chosen":
                {
                    // The chosen head's identifier comes from the button's m_StringData.
                    ZEventSystem.Raise(new GuestSelectionFinishedEvent(true, e.buttonZ.m_StringData));
                    break;
                }
        }
    }
}
