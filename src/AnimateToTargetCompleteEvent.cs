using UnityEngine;

/// <summary>
/// The prop of an AnimateToTargetEvent has reached its target.
/// </summary>
public class AnimateToTargetCompleteEvent : ZGameEvent
{
	public readonly GameObject prop;

	public AnimateToTargetCompleteEvent(GameObject oProp) : base()
	{
		prop = oProp;
	}
}
