/*
 * Empty ZGameEvent subclass whose type alone carries meaning; it holds no data.
 */
using UnityEngine;

public class GameEventStateRestartedEvent : ZGameEvent
{
}
