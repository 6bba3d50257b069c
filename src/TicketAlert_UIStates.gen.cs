/*
 * Declares the TicketAlert change-state action and serializable state, closing the
 * UIStatesParent<Enum> generics over TicketAlert.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TicketAlert_UIActionChangeState
	: UIStatesParent<Enum>.UIActionChangeState<
		  TicketAlert,
		  TicketAlert_UIStatesInitializer,
		  TicketAlert_UIState,
		  TicketAlert_UIStates>
{

}

[Serializable]
public class TicketAlert_UIState
	: UIStatesParent<Enum>.UIState<TicketAlert>
{

}
