/*
 * Wraps one eActions value in a ZGameEvent; only the constructor sets the action.
 */
using UnityEngine;

public class BossEvent : ZGameEvent
{
    public enum eActions
    {
        finish,
    }

	public BossEvent(BossEvent.eActions a)
	{
		action = a;
	}

	public eActions action
	{
        get;
        private set;
	}
}
