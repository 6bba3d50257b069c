using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Abstract because each ticket alert screen must supply its own state setup.
/// </summary>
public abstract class TicketAlert_UIStatesInitializer
	: UIStatesParent<Enum>.UIStateInitializer<TicketAlert>
{

}

/// <summary>
/// Holds the ticket alert states, keyed by the TicketAlert enum.
/// </summary>
public class TicketAlert_UIStates
	: UIStatesParent<Enum>.UIStates<
		  TicketAlert,
		  TicketAlert_UIStatesInitializer,
		  TicketAlert_UIState>
{

}
