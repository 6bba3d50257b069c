/*
 * Game event carrying which rare ambient character is requested, fixed at construction.
 */
using UnityEngine;

public class RareAmbientRequestEvent : ZGameEvent
{
    public enum eStates
    {
        Hamburglar,
        Skateboarder
    }

    public eStates state { get; private set; }

    public RareAmbientRequestEvent(eStates eState)
    {
        state = eState;
    }
}
