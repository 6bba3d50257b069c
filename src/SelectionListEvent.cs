/*
 * An event pairing a GameObject with an action, activation or deactivation, both fixed at
 * construction.
 */
using UnityEngine;

public class SelectionListEvent : ZGameEvent
{
	public enum eActions
	{
		activation,
		deactivation
	}

	public SelectionListEvent(eActions eAction, GameObject item)
	{
		action = eAction;
		// The parameter shares the property's name, so the property must be reached through this.
		this.item = item;
	}

	public eActions action { get; private set; }
	public GameObject item { get; private set; }
}
