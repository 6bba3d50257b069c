/*
 * Each time this object is enabled, sets up a UIFacebookFriend on the same object with the current
 * user, if one is attached.
 */
using UnityEngine;

public class UIFacebookSettings : MonoBehaviour
{
    private void OnEnable()
    {
        UIFacebookFriend friend = gameObject.GetComponent<UIFacebookFriend>();
        if (friend != null)
        {
            friend.Setup(zCurrentUser.instance, zUser.data.FacebookIcon.ToString(), null, false, 0.0f);
        }
    }
}
