/*
 * A ZGameEvent carrying one flag, set at construction and read-only afterwards.
 */
using UnityEngine;

public class FacebookHideUnityEvent : ZGameEvent
{
	public FacebookHideUnityEvent(bool bShow)
	{
		Show = bShow;
	}
	
	public bool Show { get; private set; }
}
