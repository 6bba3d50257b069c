/*
 * Turns buttons on or off for the selected character. Local friend avatar buttons are shown for
 * any character except None, and the chef buttons are hidden when the chef is selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILocalFriendsListFacebookGuestManager : MonoBehaviour
{
    public GuestSelection m_GuestSelection;
    public List<GameObject> m_ButtonsToDisableForLocalFriendAvatars = new List<GameObject>();
    public List<GameObject> m_ButtonsToDisableForChef = new List<GameObject>();

    public void ConfigureButtons(CharacterType identifier)
    {
        foreach (GameObject localFriendAvatar in m_ButtonsToDisableForLocalFriendAvatars)
        {
            UIGlobal.setActiveSafe(localFriendAvatar, identifier != CharacterType.None);
        }

        // For any other identifier, the chef buttons keep whatever active state they already have.
        if (identifier == CharacterType.Chef)
        {
            foreach (GameObject chef in m_ButtonsToDisableForChef)
            {
                UIGlobal.setActiveSafe(chef, false);
            }
        }
    }
}
