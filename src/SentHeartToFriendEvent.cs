/*
 * An empty ZGameEvent subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class SentHeartToFriendEvent : ZGameEvent
{
}
