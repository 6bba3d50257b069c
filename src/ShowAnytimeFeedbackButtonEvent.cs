/*
 * A ZGameEvent subclass that adds no members of its own.
 */
using UnityEngine;

public class ShowAnytimeFeedbackButtonEvent : ZGameEvent
{
}
