/*
 * Empty ZGameEvent subclass with no data, so its type alone is the signal.
 */
using UnityEngine;

public class GameEventPremiumPurchasedEvent : ZGameEvent
{
}
