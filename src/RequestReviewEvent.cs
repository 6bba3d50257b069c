/*
 * An event type with no fields or logic of its own beyond its base ZGameEvent.
 */
using UnityEngine;

public class RequestReviewEvent : ZGameEvent
{
	public RequestReviewEvent()
	{
	}
}
