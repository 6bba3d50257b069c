/*
 * Event that carries an AnimationConnector and an event string, both fixed at construction.
 */
using UnityEngine;
public class AnimationConnectorEvent : ZGameEvent
{
    public AnimationConnectorEvent(AnimationConnector animationConnector, string sEvent)
    {
        ac = animationConnector;
        acEvent = sEvent;
    }
    public AnimationConnector ac { get; private set; }
    public string acEvent { get; private set; }
};
