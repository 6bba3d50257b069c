/*
 * Event payload naming a placement and whether it is for showing content or preloading; the action
 * defaults to content.
 */
using UnityEngine;

public class ContentPlacementEvent : ZGameEvent
{
    public enum eActions
    {
        content,
        preload
    }

    public ContentPlacementEvent(string sPlacement, eActions action = eActions.content)
    {
        this.action = action;
        placement = sPlacement;
    }

    public eActions action { get; private set; }
    public string placement { get; private set; }
}
