/*
 * Relays a string event to m_Target and its children by BroadcastMessage, either as the method
 * name itself or as the argument to OnAnimatorEvent.
 */
using UnityEngine;

public class AnimatorEventDispatch : MonoBehaviour
{
	public GameObject m_Target;
	public bool m_EventStringIsFunction = false;

	public void DispatchEvent( string sEvent )
	{
		if( m_Target != null &&
		    !string.IsNullOrEmpty( sEvent ) )
		{
			if( m_EventStringIsFunction )
			{
				m_Target.BroadcastMessage( sEvent, SendMessageOptions.RequireReceiver );
			}
			else
			{
				m_Target.BroadcastMessage( "OnAnimatorEvent", sEvent, SendMessageOptions.RequireReceiver );
			}
		}
	}
}
