using UnityEngine;

/// <summary>
/// Passes the animation events of its object on to the event system as AnimationConnectorEvents,
/// so scripts elsewhere can follow a clip.
/// </summary>
public class AnimationConnector : MonoBehaviour
{
	void OnAnimationConnectorEvent(string sEvent)
	{
		if (!string.IsNullOrEmpty(sEvent))
		{
			ZEventSystem.Raise(new AnimationConnectorEvent(this, sEvent));
		}
	}
}
