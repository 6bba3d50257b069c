using UnityEngine;

/// <summary>
/// Cake event. Raised when a cake does something.
/// </summary>
public class CakeEvent : ZGameEvent
{
	/// <summary>
	/// List of actions that defines the intent of this event.
	/// </summary>
	public enum eActions
	{
		/// <summary>
		/// The cake has been finished.
		/// </summary>
		finish,
	}

	/// <summary>
	/// Constructor for the inputted action.
	/// </summary>
	/// <param name="a">Action.</param>
	public CakeEvent(eActions a)
	{
		this.action = a;
	}

	/// <summary>
	/// Gets the type of action that is to be triggered.
	/// </summary>
	/// <value>The of action that is to be triggered.</value>
	public eActions action { get; private set; }
}
