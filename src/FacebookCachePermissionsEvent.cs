/*
 * A ZGameEvent subclass that carries no data, so only its type distinguishes it.
 */
using UnityEngine;

public class FacebookCachePermissionsEvent : ZGameEvent
{
	public FacebookCachePermissionsEvent()
	{
	}
}
