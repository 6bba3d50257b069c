/*
 * Supplies the same set of closed types for Template, with every generic argument pointing to
 * Template's own initializer, state and states classes so parts for different screens cannot be
 * mixed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Template_UIActionChangeState
	: UIStatesParent<Enum>.UIActionChangeState<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState,
		  Template_UIStates>
{

}

[Serializable]
public class Template_UIState
	: UIStatesParent<Enum>.UIState<Template>
{

}

/// <summary>
/// Abstract, so the states and button types here accept only initializers derived from this class.
/// </summary>
public abstract class Template_UIStatesInitializer
	: UIStatesParent<Enum>.UIStateInitializer<Template>
{

}

public class Template_UIStates
	: UIStatesParent<Enum>.UIStates<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState>
{

}

public class Template_UIStatesActionsSynchronized
	: UIStatesParent<Enum>.UIStatesActionsSyncrhonized<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState,
		  Template_UIStates>
{

}

public class Template_UIStatesBridge
	: UIStatesParent<Enum>.UIStatesBridge<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState,
		  Template_UIStates>
{

}

public class Template_UIStatesBuildAndBridge
	: UIStatesParent<Enum>.UIActionBuildAndBridge<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState,
		  Template_UIStates,
		  Template_UIStatesBridge>
{
	
}

/// <summary>
/// The condition is closed over Template alone and marked [Serializable] for storage in serialized
/// fields.
/// </summary>
[Serializable]
public class Template_Condition
	: UIStatesParent<Enum>.Condition<Template>
{

}

public class Template_UIStatesButton
	: UIStatesParent<Enum>.UIStateButton<
		  Template,
		  Template_UIStatesInitializer,
		  Template_UIState,
		  Template_UIStates,
		  Template_Condition>
{

}
