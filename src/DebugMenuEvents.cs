using UnityEngine;

//! DEBUG MENU EVENTS
/*################################
 * DebugMenu Class
 ################################*/
public class DebugMenuRefreshEvent : ZGameEvent 
{	
}

//! This event expects to get the key of the preference it will refresh
//! That key will be stored in the 'Key' property of the event class
public class DebugMenuRefreshValueEvent : ZGameEvent
{
	public DebugMenuRefreshValueEvent(string sKey)
	{
		this.Key = sKey;
	}
	
	public string Key { get; private set; }
}

//! DEBUG MENU EVENTS
/*################################
 * DebugExpansion Class
 ################################*/
public class DebugMenuDirectoryViewEvent : ZGameEvent
{
	public DebugMenuDirectoryViewEvent(string dir)
	{
		this.sDirectory = dir;
	}
	
	public string sDirectory{ get; private set; }
}
