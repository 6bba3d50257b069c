/*
 * Sets a named animator trigger on descendants: one method targets every child Animator, the other
 * only Animators on Body objects.
 */
using UnityEngine;

public class TriggerListener : MonoBehaviour 
{	
	public void TriggerChildren(string triggerName)
	{
		Animator[] childAnimators = GetComponentsInChildren<Animator>();
		foreach(Animator anAnimator in childAnimators)
		{
			// Skips this object's own Animator, which GetComponentsInChildren includes.
			if(anAnimator.gameObject != gameObject)
			{
				anAnimator.SetTrigger(triggerName);
			}
		}
	}

	public void TriggerBodies(string triggerName)
	{
		Body[] oBodies = GetComponentsInChildren<Body>();

		foreach(Body aBody in oBodies)
		{
			Animator anAnimator = aBody.GetComponent<Animator>();
			if(anAnimator != null)
			{
				anAnimator.SetTrigger(triggerName);
			}
		}
	}
}
