using UnityEngine;

/// <summary>
/// Event of a friend choosen by the user.
/// </summary>
public class UIFriendChooseEvent : ZGameEvent
{
    public UIFriendChooseEvent(zUser user)
    {
        // Set only here, so the chosen player cannot change after the event is created.
        User = user;
	}

    public zUser User { get; private set; }
}
