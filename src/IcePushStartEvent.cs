/*
 * Data-free ZGameEvent subclass that LegacyAnimSounds raises from OnIcePushStart.
 */
using UnityEngine;

public class IcePushStartEvent : ZGameEvent
{
}
