/*
 * Data-free ZGameEvent subclass that LegacyAnimSounds raises from OnIcePushStop and OnDisable.
 */
using UnityEngine;

public class IcePushStopEvent : ZGameEvent
{
}
