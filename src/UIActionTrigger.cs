using System;
using UnityEngine;

/// <summary>
/// A data structure used to assign an arbitrary UIAction to a UIState
/// transition.
/// </summary>
[Serializable]
public class UIActionTrigger
{
	/// <summary>
	/// If set, the action executes on state entry.
	/// </summary>
	public bool m_OnEntry;

	/// <summary>
	/// If set, the action executes on state exit.
	/// </summary>
	public bool m_OnExit;

	/// <summary>
	/// The action to execute.
	/// </summary>
	public UIAction m_Action;
}
