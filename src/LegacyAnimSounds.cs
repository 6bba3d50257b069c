using UnityEngine;

//This code is used in legacy animations to send notifications to the main game controller 
//about sounds that need to be played.
//Sound events to anim triggers etc are set via animation curves in the character animation editor, not here.
//if you attach this script to an object that will have animations displayed by the legacy anim game controller you can have animation events
//that will trigger sounds

public class LegacyAnimSounds : MonoBehaviour
{
	/// <summary>
	/// Tracks whether a start was sent without a matching stop.
	/// </summary>
	private bool m_bIcePushInProgress;

	/// <summary>
	/// Called by animation events, so the name must match the event's function name in the clip.
	/// </summary>
	public void OnIcePushStart()
	{
		ZEventSystem.Raise(new IcePushStartEvent());
		m_bIcePushInProgress = true;
	}

	public void OnIcePushStop()
	{
		ZEventSystem.Raise(new IcePushStopEvent());
		m_bIcePushInProgress = false;
	}

	/// <summary>
	/// An animation cut off mid-push would never reach its stop event, so disabling sends the stop
	/// to avoid a sound stuck playing.
	/// </summary>
	void OnDisable()
	{
		if(m_bIcePushInProgress)
		{
			OnIcePushStop();
		}
	}
}
