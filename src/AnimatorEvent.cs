/*
 * Event payload carrying an animator event name and the GameObject that raised it.
 */
using UnityEngine;

public class AnimatorEvent : ZGameEvent
{
    public AnimatorEvent(string sEvent, GameObject g)
    {
        // A null name is stored as an empty string.
        animatorEvent = sEvent != null ? sEvent : string.Empty;
        gameObject = g;
    }

    public string animatorEvent { get; private set; }
    public GameObject gameObject { get; private set; }
}
